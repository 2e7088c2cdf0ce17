// Stand-in for UnityEngine.AI: a NavMeshAgent that moves in a straight line, NavMesh queries on a navmesh that is the ground plane y = 0 (areas set by the host).
namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position;
        public float distance;
        public bool hit;
    }

    public struct OffMeshLinkData
    {
        public Vector3 startPos, endPos;
        public bool valid;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>The nearest point of the plane in the mask's areas: all of it is Walkable (area 0)
        /// but for the host's areas (EngineHost.SetNavMeshArea).</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            var p = new Vector3(sourcePosition.x, 0, sourcePosition.z);
            var best = p;
            bool found = (areaMask & 1) != 0;
            if (!found)
                foreach (var (i, (_, b)) in EngineHost.navAreas)
                {
                    var q = new Vector3(Mathf.Clamp(p.x, b.min.x, b.max.x), 0, Mathf.Clamp(p.z, b.min.z, b.max.z));
                    if ((areaMask & 1 << i) != 0 && (!found || (q - p).sqrMagnitude < (best - p).sqrMagnitude))
                    {
                        best = q;
                        found = true;
                    }
                }
            float d = Vector3.Distance(sourcePosition, best);
            hit = new NavMeshHit { position = best, distance = d, hit = found && d <= maxDistance };
            return hit.hit;
        }

        public static int GetAreaFromName(string areaName)
        {
            foreach (var (i, (n, _)) in EngineHost.navAreas) if (n == areaName) return i;
            return areaName switch { "Walkable" => 0, "Not Walkable" => 1, "Jump" => 2, _ => -1 };
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;
        public float acceleration { get; set; } = 8f;
        public float stoppingDistance { get; set; }
        public bool updateRotation { get; set; } = true;
        [System.NonSerialized] Vector3 _destination;
        [System.NonSerialized] bool _hasPath, _stopped;
        [System.NonSerialized] Vector3 _velocity;
        /// <summary>Where the transform stood when the agent reached its destination: there it reports
        /// remainingDistance 0, as the engine does, whatever float residue the transform keeps.</summary>
        [System.NonSerialized] Vector3? _arrivedAt;

        public Vector3 destination { get => _destination; set => SetDestination(value); }
        public bool hasPath => _hasPath;
        /// <summary>
        /// This is always false here because a destination takes effect at once. Unity computes
        /// paths over frames and reports pathPending as true meanwhile.
        /// </summary>
        public bool pathPending => false;
        public bool isOnNavMesh => isActiveAndEnabled;
        public bool isOnOffMeshLink => false;
        public OffMeshLinkData currentOffMeshLinkData => default;
        public bool isStopped { get => _stopped; set { _stopped = value; if (value) _velocity = Vector3.zero; } }
        public Vector3 velocity { get => _velocity; set => _velocity = value; }
        public float remainingDistance => _hasPath && _arrivedAt != transform.position ? Vector3.Distance(transform.position, _destination) : 0f;

        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            _destination = target;
            _hasPath = true;
            _arrivedAt = null;
            return true;
        }

        /// <summary>
        /// Warp always reports success here. Unity returns false when the agent cannot be placed on
        /// the NavMesh.
        /// </summary>
        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            ResetPath();
            return true;
        }

        public void ResetPath()
        {
            _hasPath = false;
            _velocity = Vector3.zero;
        }

        public void CompleteOffMeshLink() { }

        /// <summary>
        /// Moves in a straight line at full speed and ignores acceleration, angularSpeed and
        /// obstacles. Unity's agent follows a computed path with steering.
        /// </summary>
        internal void Tick(float dt)
        {
            if (!_hasPath || _stopped || dt <= 0) { if (dt > 0) _velocity = Vector3.zero; return; }
            var pos = transform.position;
            var d = _destination - pos;
            float dist = d.magnitude;
            if (dist < 1e-5f) _arrivedAt = pos;
            if (dist <= stoppingDistance || dist < 1e-5f) { _velocity = Vector3.zero; return; }
            var dir = d / dist;
            float step = speed * dt;
            transform.position = step >= dist ? _destination : pos + dir * step;
            if (step >= dist) _arrivedAt = transform.position;
            _velocity = dir * speed;
            var flat = new Vector3(dir.x, 0, dir.z);
            if (updateRotation && flat.sqrMagnitude > 1e-8f) transform.rotation = Quaternion.LookRotation(flat);
        }
    }
}
