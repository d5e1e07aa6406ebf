/*
 * Holds one lazily created MoonSharp remote debugger service behind a static accessor; attaching a
 * script registers it under the given name, then opens the service's localhost HTTP address
 * through Process.Start.
 */
using MoonSharp.Interpreter;
using MoonSharp.RemoteDebugger;
using System.Diagnostics;
using UnityEngine;

namespace Assets.Scripts.Classes
{
    class LuaDebugger
    {
        RemoteDebuggerService debugger;
        private static LuaDebugger _inst;

        /// <summary>
        /// Private, so instances come only from inst.
        /// </summary>
        private LuaDebugger()
        {
            debugger = new RemoteDebuggerService();
        }

        public static LuaDebugger inst
        {
            get
            {
                if (_inst == null)
                {
                    _inst = new LuaDebugger();
                }
                return _inst;
            }
        }

        public void AttachScript(Script script, string name)
        {
            debugger.Attach(script, name, false);
            Process.Start(debugger.HttpUrlStringLocalHost);
        }
    }
}
