/*
 * Tracks live enemies and decides the size and end of each night's wave. When DayCycleService
 * starts the night and BedService allows attacks, StartWave sets the fleeing and flying counts
 * from the day number and the planted bed count, then raises WaveStart, which the spawners listen
 * to. Enemies register through AddAlien from their Awake and are removed when their Death event
 * fires. RemoveAlien raises WaveOver once the set is empty; while attacks are allowed, it also
 * waits until the registered count matches the planned total.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AlienService
{
    public event Action WaveStart;
    public event Action WaveOver;

    public bool WaveActive => _waveActive;
    public int CountFleeingAlienInWave => _countFleeingAlienInWave;
    public int CountFlyingAlienInWave => _countFlyingAlienInWave;
    public int CountAlienInWave => CountFleeingAlienInWave + CountFlyingAlienInWave;
    public bool AliensEmpty => _aliens.Count == 0;
    
    /// <summary>
    /// Exposes the live set itself, so callers can change it.
    /// </summary>
    public HashSet<AlienBase> Aliens => _aliens;
    
    private int _countFleeingAlienOneBed = 2;
    private int _countFlyingAlienOneBed = 1;
    /// <summary>
    /// Counts registrations since the last StopWave, so a wave does not end in a gap between spawns
    /// while the set is briefly empty.
    /// </summary>
    private int _currentCountAlienInWave;
    
    private int _countFleeingAlienInWave;
    private int _countFlyingAlienInWave;

    private readonly DayCycleService _dayCycleService;
    private readonly BedService _bedService;
    private readonly DayService _dayService;
    
    private HashSet<AlienBase> _aliens = new();
    
    private bool _waveActive;

    public AlienService(DayCycleService dayCycleService, BedService bedService, DayService dayService)
    {
        _dayCycleService = dayCycleService;
        _bedService = bedService;
        _dayService = dayService;
        _dayCycleService.NightStarted += OnNightStart;
    }

    public void AddAlien(AlienBase alien)
    {
        // A duplicate registration is ignored, so each enemy is counted and subscribed once.
        if (!_aliens.Add(alien))
        {
            return;
        }
        _currentCountAlienInWave++;
        alien.Death += RemoveAlien;
    }

    private void RemoveAlien(AlienBase alien)
    {
        alien.Death -= RemoveAlien;
        _aliens.Remove(alien);

        // While attacks are allowed, the wave ends only when the registered count equals the
        // planned total and all enemies are gone; with 6 planned and 4 registered, losing all 4
        // leaves the wave running. Once attacks are off, an empty set alone ends it.
        if (_bedService.CanAttackBeds.CurrentValue)
        {
            if (_currentCountAlienInWave == CountAlienInWave && AliensEmpty)
            {
                StopWave();
            }
            return;
        }

        if (AliensEmpty)
        {
            StopWave();
        }
    }

    private void OnNightStart()
    {
        if (_bedService.CanAttackBeds.CurrentValue)
        {
            StartWave();
        }
    }

    private void StartWave()
    {
        var beds = _bedService.GetBedsByState<PlantedBedState>().Count;
        // Day 1 gives 2 fleeing and day 2 gives 4. Other days below 5 scale with beds. From day 5
        // on, flying enemies are added at a third of the fleeing count, rounded down: day 5 with 4
        // planted beds gives 6 fleeing and 2 flying.
        switch (_dayService.Day)
        {
            case 1:
                _countFleeingAlienInWave = 2;
                _countFlyingAlienInWave = 0;
                break;
            case 2:
                _countFleeingAlienInWave = 4;
                _countFlyingAlienInWave = 0;
                break;
            default:
                if (_dayService.Day < 5)
                {
                    _countFleeingAlienInWave = CalculateAliens(beds);
                    _countFlyingAlienInWave = 0;
                    break;
                }
                _countFleeingAlienInWave = CalculateAliens(beds);
                _countFlyingAlienInWave = _countFleeingAlienInWave / 3;
                break;
        }
        
        _waveActive = true;
        WaveStart?.Invoke();
    }

    private void StopWave()
    {
        _currentCountAlienInWave = 0;
        _waveActive = false;
        WaveOver?.Invoke();
    }

    /// <summary>
    /// With no helpers the multiplier is 1, so the result is 1.5 times beds, rounded. For 3 beds
    /// that is 4.5, which Mathf.RoundToInt rounds to the even number 4. With 3 helpers the
    /// multiplier is the square root of 4, which is 2. Zero or negative beds give 0.
    /// </summary>
    private int CalculateAliens(int beds, int helpers = 0, float baseCoefficient = 1.5f, float helperExponent = 0.5f)
    {
        if (beds <= 0)
        {
            return 0;
        }

        float multiplier = Mathf.Pow(1 + helpers, helperExponent);
        return Mathf.RoundToInt(baseCoefficient * beds * multiplier);
    }
}
