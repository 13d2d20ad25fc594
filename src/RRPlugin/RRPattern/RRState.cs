/*
 * One state of an RRStateMachine: the callbacks run when the state is entered, on each update
 * while it is current, and when it is left. Any of them may be null.
 */
using System;

namespace RRPlugin.RRPattern
{
    public class RRState
    {
        public readonly Action Init;
        public readonly Action Update;
        public readonly Action Exit;

        public RRState(Action aInit, Action aUpdate, Action aExit)
        {
            Init = aInit;
            Update = aUpdate;
            Exit = aExit;
        }
    }
}
