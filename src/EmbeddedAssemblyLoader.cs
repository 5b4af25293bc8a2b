namespace App.Runtime
{
    using System;
    using System.IO;
    using System.Reflection;

    /// <summary>
    /// Loads assemblies that the program carries as manifest resources.
    /// </summary>
    public static class EmbeddedAssemblyLoader
    {
        /// <summary>
        /// Lets the runtime find an assembly that it can't find elsewhere among the program's
        /// resources.
        /// </summary>
        public static void RegisterResolver()
        {
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
        }

        /// <summary>
        /// Returns the assembly stored as the resource named after the requested assembly's simple
        /// name plus ".dll", or null when there is none.
        /// </summary>
        private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            string resourceName = new AssemblyName(args.Name).Name + ".dll";
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            {
                if (null == stream)
                {
                    return null;
                }

                using (MemoryStream memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    return Assembly.Load(memory.ToArray());
                }
            }
        }
    }
}
