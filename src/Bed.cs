/*
 * Runs one garden bed through the stages closed, raw, plowed and planted, then back to raw, with
 * one state object per stage held in a state machine. Use and Interact are forwarded to the
 * current state. When a state raises Performed, Subscribe both re-raises it as a public event and
 * switches to the next state. The bed registers itself with BedService in Start and raises
 * UpdatePlantedStateBeds after entering or leaving the planted stage so the service can recount.
 */
using Cysharp.Threading.Tasks;
using System;
using UnityEngine;

public class Bed : MonoBehaviour, IInteractable
{
    public event Action UpdatePlantedStateBeds;
    public event Action Unlocked;
    public event Action Plowed;
    public event Action Planted;
    public event Action Watered;
    public event Action Grown;
    public event Action Collected;

    [Header("Visual State")]
    [SerializeField] private GameObject _closedState;
    [SerializeField] private GameObject _rawState;
    [SerializeField] private GameObject _plowedState;
    [SerializeField] private GameObject _plantedState;

    [Header("Planted State")]
    [SerializeField] private GameObject _poured;

    [Header("Tools")]
    [SerializeField] private ToolType _unlockTool;
    [SerializeField] private ToolType _plowTool;

    [Header("Audio")]
    [SerializeField] private AudioSource _audioSource;
    [SerializeField] private AudioClip _plantedSound;
    [SerializeField] private AudioClip _collectedSound;

    private StateMachine<IBedState> _stateMachine;
    private BedService _bedService;
    private CulturesSelection _culturesSelection;
    private DayCycleService _dayCycleService;

    public IBedState CurrentState => _stateMachine.CurrentState;
    /// <summary>
    /// Both gates also require DayCycleService to report day, so at night the bed refuses
    /// interaction and tools.
    /// </summary>
    public bool IsInteractable => _stateMachine.CurrentState.IsInteractable && _dayCycleService.IsDay;
    public bool IsUsable => _stateMachine.CurrentState.IsUsable && _dayCycleService.IsDay;
    public ToolType UseTool => _stateMachine.CurrentState.UseTool;

    [Zenject.Inject]
    private void Initialize(BedService bedService, CulturesSelection culturesSelection, DayCycleService dayCycleService)
    {
        _bedService = bedService;
        _culturesSelection = culturesSelection;
        _dayCycleService = dayCycleService;
    }

    private void Awake()
    {
        // All four visuals start hidden here, before the state machine is built in Start.
        _closedState.gameObject.SetActive(false);
        _rawState.gameObject.SetActive(false);
        _plowedState.gameObject.SetActive(false);
        _plantedState.gameObject.SetActive(false);

        Planted += OnPlanted;
        Collected += OnCollected;
    }

    private void Start()
    {
        _bedService.AddBed(this);

        // The closed state is the starting state; the other three are added in the order the bed
        // passes through them.
        _stateMachine = new StateMachine<IBedState>(new ClosedBedState(_unlockTool, _closedState));
        _stateMachine.AddState(new RawBedState(_plowTool, _rawState));
        _stateMachine.AddState(new PlowedBedState(_plowedState, _culturesSelection));
        _stateMachine.AddState(new PlantedBedState(_plantedState, _poured));

        Subscribe();

        // A bed configured with no unlock tool skips the closed stage and goes straight to
        // RawBedState without raising Unlocked.
        if (_unlockTool == ToolType.None)
        {
            UnlockForce();
        }
    }

    private void UnlockForce()
    {
        _stateMachine.SetState<RawBedState>();
    }

    private void Update()
    {
        _stateMachine.Tick();
    }

    public UniTask Interact() => CurrentState.Interact();
    public UniTask<bool> Use(ToolType tool) => CurrentState.Use(tool);

    private void Subscribe()
    {
        // The public events are attached before the transition handlers below, so their listeners
        // run while the bed is still in the old state.
        _stateMachine.GetState<ClosedBedState>().Performed += () => Unlocked?.Invoke();
        _stateMachine.GetState<RawBedState>().Performed += () => Plowed?.Invoke();
        _stateMachine.GetState<PlowedBedState>().Performed += () => Planted?.Invoke();
        _stateMachine.GetState<PlantedBedState>().Watered += () => Watered?.Invoke();
        _stateMachine.GetState<PlantedBedState>().Grown += () => Grown?.Invoke();
        _stateMachine.GetState<PlantedBedState>().Collected += () => Collected?.Invoke();

        _stateMachine.GetState<ClosedBedState>().Performed += _stateMachine.SetState<RawBedState>;
        _stateMachine.GetState<RawBedState>().Performed += _stateMachine.SetState<PlowedBedState>;
        // The culture chosen while plowed is copied into the planted state before that state is
        // entered.
        _stateMachine.GetState<PlowedBedState>().Performed += () =>
        {
            Culture culture = _stateMachine.GetState<PlowedBedState>().Culture;
            _stateMachine.GetState<PlantedBedState>().SetCulture(culture);
            _stateMachine.SetState<PlantedBedState>();
            // Raised after the state change so that BedService's recount already sees this bed as
            // planted.
            UpdatePlantedStateBeds?.Invoke();
        };

        // After harvest the bed returns to the raw stage rather than to closed, and BedService
        // recounts again.
        _stateMachine.GetState<PlantedBedState>().Performed += () =>
        {
            _stateMachine.SetState<RawBedState>();
            UpdatePlantedStateBeds?.Invoke();
        };
    }

    private void OnPlanted()
    {
        _audioSource.PlayOneShot(_plantedSound);
    }

    private void OnCollected()
    {
        _audioSource.PlayOneShot(_collectedSound);
    }
}
