// Stand-in for the AutoUpdateInterface library: the interface that the updater (AutoUpdate.exe,
// another program) implements, and its log.
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace AutoUpdateInterface
{
    public interface InterfaceAutoUpdateMng
    {
        bool IsUpdate();
    }

    public static class cGlobe_Log
    {
        public static void Error(string message)
        {
            Trace.WriteLine(message, "Error");
        }

        /// <summary>
        /// Names the method that called this one, as Type.Method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetMethodInfo()
        {
            var method = new StackFrame(1).GetMethod();
            return method.DeclaringType.Name + "." + method.Name;
        }
    }
}
