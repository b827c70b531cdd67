// Replacement for the WebActivator package (not served here): the one attribute the domain uses.
// ASP.NET calls ActivationManager.Run before the application starts; it calls the start method
// that each [assembly: WebActivator.PreApplicationStartMethod] names in the application's assemblies.
using System;
using System.Reflection;
using System.Web.Compilation;

[assembly: System.Web.PreApplicationStartMethod(typeof(WebActivator.ActivationManager), "Run")]

namespace WebActivator
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class PreApplicationStartMethodAttribute : Attribute
    {
        public PreApplicationStartMethodAttribute(Type type, string methodName)
        {
            Type = type;
            MethodName = methodName;
        }

        public Type Type { get; private set; }

        public string MethodName { get; private set; }

        public void InvokeMethod()
        {
            Type.GetMethod(MethodName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, null);
        }
    }

    public static class ActivationManager
    {
        public static void Run()
        {
            foreach (Assembly assembly in BuildManager.GetReferencedAssemblies())
                foreach (PreApplicationStartMethodAttribute start in assembly.GetCustomAttributes(typeof(PreApplicationStartMethodAttribute), false))
                    start.InvokeMethod();
        }
    }
}
