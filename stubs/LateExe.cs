/*
 * Stand-in for LateExe: runs an action after a delay on the simulated clock. Not the real library.
 */
using System;
using UnityEngine;

namespace LateExe
{
    public class Executer
    {
        readonly object mOwner;

        public Executer(object owner)
        {
            mOwner = owner;
        }

        public void DelayExecute(float seconds, Action<object[]> action, params object[] args)
        {
            Player.Schedule(seconds, () => action(args), mOwner);
        }
    }
}
