// Replacement for the StateMachine of the Gamelogic extensions: states by label, each with optional
// start, update and stop actions.
using System;
using System.Collections.Generic;

namespace Gamelogic.Extensions
{
    public class StateMachine<TLabel>
    {
        private class State
        {
            public Action onStart;
            public Action onUpdate;
            public Action onStop;
        }

        private readonly Dictionary<TLabel, State> states = new Dictionary<TLabel, State>();
        private State current;
        private TLabel currentLabel;

        public void AddState(TLabel label, Action onStart = null, Action onUpdate = null, Action onStop = null)
        {
            states[label] = new State { onStart = onStart, onUpdate = onUpdate, onStop = onStop };
        }

        /// <summary>
        /// Setting it runs the current state's stop action, then the new state's start action.
        /// </summary>
        public TLabel CurrentState
        {
            get { return currentLabel; }
            set
            {
                if (current != null && current.onStop != null)
                    current.onStop();
                current = states[value];
                currentLabel = value;
                if (current.onStart != null)
                    current.onStart();
            }
        }

        public void Update()
        {
            if (current != null && current.onUpdate != null)
                current.onUpdate();
        }
    }
}
