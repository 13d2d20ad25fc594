/*
 * A state machine keyed by an enum. SetState runs the old state's exit and then the new state's
 * init; UpdateState runs the current state's update. StateActiveTime counts unscaled seconds since
 * the last SetState, so a time scale of 0 does not stop it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RRPlugin.RRPattern
{
    public class RRStateMachine<T>
    {
        private readonly Dictionary<T, RRState> m_states = new Dictionary<T, RRState>();
        private RRState m_currentState = null;
        private T m_state;
        private float m_stateStartTime = 0f;

        public T State
        {
            get { return m_state; }
        }

        public float StateActiveTime
        {
            get { return Time.unscaledTime - m_stateStartTime; }
        }

        public void AddState(T aKey, RRState aState)
        {
            m_states[aKey] = aState;
        }

        /// <summary>
        /// The new state is current before its init runs, so an init that sets another state
        /// leaves that one current.
        /// </summary>
        public void SetState(T aKey)
        {
            RRState nextState = m_states[aKey];

            if (m_currentState != null && m_currentState.Exit != null)
            {
                m_currentState.Exit();
            }

            m_state = aKey;
            m_currentState = nextState;
            m_stateStartTime = Time.unscaledTime;

            if (nextState.Init != null)
            {
                nextState.Init();
            }
        }

        public void UpdateState()
        {
            if (m_currentState != null && m_currentState.Update != null)
            {
                m_currentState.Update();
            }
        }
    }
}
