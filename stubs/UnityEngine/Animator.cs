// Stand-in for UnityEngine.Animator (Unity engine): records the state played and its parameters; the host may give
// its states behaviours and int-conditioned transitions taken at a state's end, as the controller holds them.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private static readonly Dictionary<int, string> Names = new Dictionary<int, string>();

        private readonly Dictionary<int, float> _stateLengths = new Dictionary<int, float>();
        private readonly HashSet<int> _playedStates = new HashSet<int>();
        private readonly Dictionary<int, object> _parameters = new Dictionary<int, object>();
        private readonly Dictionary<int, List<StateMachineBehaviour>> _behaviours = new Dictionary<int, List<StateMachineBehaviour>>();
        private readonly List<(int from, int to, int parameter, int value)> _transitions = new List<(int, int, int, int)>();
        private int _stateHash;
        private float _stateStart;
        private float _startNormalizedTime;

        public float speed { get; set; } = 1f;
        public Avatar avatar { get; set; }

        // FNV-1a: stable across runs; the name is remembered so hashes can be listed by name.
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name ?? string.Empty) { h ^= c; h *= 16777619; }
            int hash = (int)h;
            lock (Names) Names[hash] = name;
            return hash;
        }

        // Host: declares a state of the controller and its length in seconds (states are 1 s long otherwise).
        public void SetStateLength(string state, float seconds) { _stateLengths[StringToHash(state)] = seconds; }

        public bool HasState(int layerIndex, int stateID) => _stateLengths.ContainsKey(stateID) || _playedStates.Contains(stateID);

        public void Play(string stateName) => Play(StringToHash(stateName), -1, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName), layer, normalizedTime);
        public void Play(int stateNameHash) => Play(stateNameHash, -1, float.NegativeInfinity);

        // As Unity: without a normalizedTime a state already playing goes on, another one starts from 0.
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            if (float.IsNegativeInfinity(normalizedTime) && stateNameHash == _stateHash && _playedStates.Contains(stateNameHash)) return;
            _stateHash = stateNameHash;
            _playedStates.Add(stateNameHash);
            _stateStart = Time.time;
            _startNormalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            foreach (var b in Behaviours()) b.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0);
        }

        // Host: a behaviour on a state of the controller (its own instance for this animator).
        public void AddBehaviour(string state, StateMachineBehaviour behaviour)
        {
            int hash = StringToHash(state);
            if (!_behaviours.TryGetValue(hash, out var list)) _behaviours[hash] = list = new List<StateMachineBehaviour>();
            list.Add(behaviour);
        }

        // Host: a transition taken at the end of a state (exit time 1) when the int parameter has the value.
        public void AddTransition(string from, string to, string parameter, int value)
        {
            _transitions.Add((StringToHash(from), StringToHash(to), StringToHash(parameter), value));
        }

        private List<StateMachineBehaviour> Behaviours()
            => _behaviours.TryGetValue(_stateHash, out var list) ? new List<StateMachineBehaviour>(list) : new List<StateMachineBehaviour>();

        private void Update()
        {
            foreach (var b in Behaviours()) b.OnStateUpdate(this, GetCurrentAnimatorStateInfo(0), 0);
            if (GetCurrentAnimatorStateInfo(0).normalizedTime < 1f) return;
            foreach (var (from, to, parameter, value) in _transitions)
            {
                if (from != _stateHash || !(_parameters.TryGetValue(parameter, out object v) && v is int i && i == value)) continue;
                Play(to, -1, 0f);
                return;
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            float length = _stateLengths.TryGetValue(_stateHash, out float l) && l > 0f ? l : 1f;
            float t = _startNormalizedTime + (Time.time - _stateStart) * speed / length;
            return new AnimatorStateInfo(t, length);
        }

        public AnimatorControllerParameter[] parameters
        {
            get
            {
                var list = new List<AnimatorControllerParameter>();
                foreach (int id in _parameters.Keys)
                {
                    string n;
                    lock (Names) Names.TryGetValue(id, out n);
                    list.Add(new AnimatorControllerParameter { name = n });
                }
                return list.ToArray();
            }
        }

        public void SetBool(string name, bool value) => _parameters[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => _parameters[id] = value;
        public void SetFloat(string name, float value) => _parameters[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => _parameters[id] = value;
        public void SetInteger(string name, int value) => _parameters[StringToHash(name)] = value;
        public void SetTrigger(string name) => _parameters[StringToHash(name)] = true;
        public void SetTrigger(int id) => _parameters[id] = true;
        public void ResetTrigger(int id) => _parameters[id] = false;

        public int GetInteger(string name) => _parameters.TryGetValue(StringToHash(name), out object v) && v is int i ? i : 0;
        public float GetFloat(string name) => _parameters.TryGetValue(StringToHash(name), out object v) && v is float f ? f : 0f;
    }
}
