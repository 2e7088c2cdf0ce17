/*
 * Generic spawner for one enemy kind, spread over a list of Ufo objects. On WaveStart it activates
 * every Ufo and resets the ready count. Once every Ufo has raised Arrived, Spawn starts a
 * coroutine that creates enemies one at a time through the injected factory, _durationSpawn
 * seconds apart, cycling through the Ufos. It stops when the subclass's GetCountAliens total is
 * reached, when attacks are turned off, or when WaveOver clears _canSpawn. Subclasses set
 * _alienFactory and choose which count from AlienService applies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public abstract class AlienSpawner<TAlien> : MonoBehaviour where TAlien : AlienBase
{
    [SerializeField] protected List<Ufo> _ufo;
    [SerializeField] protected float _durationSpawn;

    /// <summary>
    /// Index of the next Ufo to use; it is not reset between waves, so the rotation carries over.
    /// </summary>
    protected int _currentSpawn;
    protected int _spawnedCount;
    protected Coroutine _spawnCoroutine;
    

    private bool _canSpawn;
    [Inject] protected BedService _bedService;
    [Inject] protected AlienService _alienService;
    protected PlaceholderFactory<TAlien> _alienFactory;
    private int _countUfoReady;

    protected abstract int GetCountAliens();

    private void Awake()
    {

        foreach (var ufo in _ufo)
        {
            ufo.Arrived += UfoReadySpawn;
        }
        _alienService.WaveStart += OnWaveStart;
        // Clearing the flag stops a running coroutine at its next CanSpawn check.
        _alienService.WaveOver += () =>
        {
            _canSpawn = false;
        };
    }

    private void OnWaveStart()
    {
        // Spawning waits until every Ufo reports Arrived again.
        _canSpawn = false;
        _countUfoReady = 0;
        foreach (var ufo in _ufo)
        {
            ufo.gameObject.SetActive(true);
        }
    }

    private void Spawn()
    {
        _canSpawn = true;
        if (_spawnCoroutine != null)
        {
            StopCoroutine(_spawnCoroutine);
        }
        _spawnedCount = 0;
        _spawnCoroutine = StartCoroutine(SpawnRoutine());
    }

    protected virtual IEnumerator SpawnRoutine()
    {
        // GetCountAliens is read again on each pass, so the current total from AlienService
        // applies.
        while (_spawnedCount < GetCountAliens())
        {
            if (!CanSpawn())
            {
                break;
            }

            SpawnAlien();
            _spawnedCount++;

            yield return new WaitForSeconds(_durationSpawn);
        }

        _spawnCoroutine = null;
    }

    protected virtual bool CanSpawn()
    {
        return _bedService.CanAttackBeds.CurrentValue && _spawnedCount < GetCountAliens() && _canSpawn;
    }
    protected virtual void SpawnAlien()
    {
        // The index wraps before use; with 3 Ufos, the fourth enemy uses index 0.
        if (_currentSpawn >= _ufo.Count)
        {
            _currentSpawn = 0;
        }
        
        var obj = _alienFactory.Create();

        var spawnPoint = _ufo[_currentSpawn].transform;
        _ufo[_currentSpawn].Spawn();
        obj.SetSpawnPoint(spawnPoint);
        
        _currentSpawn++;
    }

    /// <summary>
    /// Spawning starts when the count equals the Ufo total, so with 2 Ufos it starts on the second
    /// arrival; a third arrival in the same wave fails the equality and does not restart it.
    /// </summary>
    private void UfoReadySpawn()
    {
        _countUfoReady++;
        if (_countUfoReady == _ufo.Count)
        {
            Spawn();
        }
    }

    /// <summary>
    /// Detaches from the Ufos and the service so their events no longer reach this destroyed
    /// spawner.
    /// </summary>
    private void OnDestroy()
    {
        foreach (var ufo in _ufo)
        {
            ufo.Arrived -= UfoReadySpawn;
        }
        _alienService.WaveStart -= OnWaveStart;
    }

}
