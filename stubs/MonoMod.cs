// Stand-in for MonoMod's HookGen: no run-time detours. A hooked method of the stand-in host calls through
// HookEndpointManager.Run, which passes it through each hook added for it, `orig` calling its own body.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace MonoMod.RuntimeDetour.HookGen
{
    public static class HookEndpointManager
    {
        private static readonly Dictionary<MethodBase, List<Delegate>> hooks = new Dictionary<MethodBase, List<Delegate>>();

        /// <summary>
        /// Only stores the hook, unlike MonoMod, which detours the method at once.
        /// </summary>
        public static void Add(MethodBase method, Delegate hookDelegate)
        {
            if (!hooks.TryGetValue(method, out var methodHooks))
                hooks[method] = methodHooks = new List<Delegate>();
            methodHooks.Add(hookDelegate);
        }

        internal static void Run<T>(MethodBase method, T self, Action<T> body)
        {
            var call = body;
            if (hooks.TryGetValue(method, out var methodHooks))
            {
                foreach (Action<Action<T>, T> hook in methodHooks)
                {
                    var orig = call;
                    call = s => hook(orig, s);
                }
            }

            call(self);
        }

        internal static void Clear() => hooks.Clear();
    }
}
