// Stand-in for UnityEngine.Animator and ParticleSystem (Unity engine): parameters, state and playing flags kept, plays and triggers logged.
using System;
using System.Collections.Generic;
using Stubs;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        // Runtime state: a copy starts afresh.
        [NonSerialized] private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        [NonSerialized] private readonly Dictionary<string, int> _ints = new Dictionary<string, int>();
        [NonSerialized] private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        [NonSerialized] private readonly HashSet<string> _triggers = new HashSet<string>();
        [NonSerialized] private string _state = "";

        public float speed { get; set; } = 1f;

        // Name of the state last played (stand-in: no state machine runs).
        public string CurrentState
        {
            get { return _state; }
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            _state = stateName ?? "";
            StubLog.Record("Animator", name + " play " + _state);
        }

        public void SetTrigger(string name)
        {
            // A trigger here stays set until ResetTrigger is called, because no transition
            // consumes it as Unity's state machine does.
            _triggers.Add(name);
            StubLog.Record("Animator", this.name + " trigger " + name);
        }

        public void ResetTrigger(string name)
        {
            _triggers.Remove(name);
        }

        public bool IsTriggerSet(string name)
        {
            return _triggers.Contains(name);
        }

        public void SetBool(string name, bool value)
        {
            // This stub stores any name, whereas Unity logs a warning and ignores a parameter its
            // controller does not define; the getters also give false or 0 without a warning.
            _bools[name] = value;
        }

        public bool GetBool(string name)
        {
            bool value;
            return _bools.TryGetValue(name, out value) && value;
        }

        public void SetInteger(string name, int value)
        {
            _ints[name] = value;
        }

        public int GetInteger(string name)
        {
            int value;
            return _ints.TryGetValue(name, out value) ? value : 0;
        }

        public void SetFloat(string name, float value)
        {
            _floats[name] = value;
        }

        public float GetFloat(string name)
        {
            float value;
            return _floats.TryGetValue(name, out value) ? value : 0f;
        }
    }

    public class ParticleSystem : Component
    {
        [NonSerialized] private bool _playing;

        public bool isPlaying
        {
            get { return _playing; }
        }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            _playing = true;
            StubLog.Record("Particles", "play " + name);
            if (withChildren)
            {
                foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>())
                {
                    if (child != this)
                    {
                        child.Play(false);
                    }
                }
            }
        }

        public void Stop()
        {
            _playing = false;
            foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>())
            {
                child._playing = false;
            }
        }

        // No particles are simulated here: nothing to clear.
        public void Clear()
        {
        }
    }
}
