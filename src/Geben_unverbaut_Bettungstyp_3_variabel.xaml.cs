/*
 * Builds a proxy subassembly class at runtime from a template file and calls it through
 * reflection. On first use, the static constructor compares the proxy DLL beside this assembly
 * with the template in the host executable's folder. It recompiles the DLL when the DLL is missing
 * or older than the template, then loads it. InitializeMethods caches four method handles and one
 * proxy instance in static fields, so every wrapper instance forwards to that same object. The
 * public methods pass no arguments and discard any return value.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Subassembly
{
    class Graben_unverbaut_Bettungstyp_3_variabel_V2021
    {
        /// <summary>
        /// Shared by all wrapper instances and created once by InitializeMethods, after the method
        /// handles are looked up.
        /// </summary>
        private static object _subassemblyProxy = null;
        private static System.Reflection.MethodInfo _DrawMethod = null;
        private static System.Reflection.MethodInfo _GetLogicalNamesMethod = null;
        private static System.Reflection.MethodInfo _GetInputParametersMethod = null;
        private static System.Reflection.MethodInfo _GetOutputParametersMethod = null;

        /// <summary>
        /// Runs once per process before first use. When the proxy DLL exists but the template is
        /// absent, the existing DLL is loaded as it is.
        /// </summary>
        static Graben_unverbaut_Bettungstyp_3_variabel_V2021()
        {
            // The proxy DLL sits next to this assembly, but the template is read from the running
            // executable's folder, and these two folders can differ.
            string tempFolder = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string currentProxyDLLPath = System.IO.Path.Combine(tempFolder, "e592bb51119d44f5acfbec3c990427ee_Proxy.dll");

            string exeDir = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
            string proxyDllTemplatePath = System.IO.Path.Combine(exeDir, "ProxyDllTemplate.tpl");

            bool recompile = false;
            if (System.IO.File.Exists(currentProxyDLLPath) == false)
                recompile = true;
            else if(System.IO.File.Exists(proxyDllTemplatePath))
            {
                DateTime t1 = System.IO.File.GetLastWriteTime(currentProxyDLLPath);
                DateTime t2 = System.IO.File.GetLastWriteTime(proxyDllTemplatePath);
                // A rebuild happens only when the template was written later than the DLL. For
                // example, a DLL written at 10:00 and a template at 10:05 give t1 < t2, so the DLL
                // is rebuilt; equal times keep the existing DLL.
                if (t1 < t2)
                    recompile = true;
            }

            if(recompile)
            {
                string proxyCode = System.IO.File.ReadAllText(proxyDllTemplatePath);
                // Fills the template placeholders. The class name written here must agree with the
                // type name that InitializeMethods requests after loading.
                proxyCode = proxyCode.Replace("%SubassemblyClassName_Proxy%", "Graben_unverbaut_Bettungstyp_3_variabel_V2021");
                proxyCode = proxyCode.Replace("%XamlFileName_Proxy%", "e592bb51119d44f5acfbec3c990427ee");
                proxyCode = proxyCode.Replace("%Version_Proxy%", "13.2.1758.0");

                string partialClassAssemblyName1 = "System.Windows.Forms.dll";
                string partialClassAssemblyName2 = "Microsoft.CSharp.dll";
                string partialClassAssemblyName3 = "System.dll";
                var assembliesReferenced = new string[] { partialClassAssemblyName1, partialClassAssemblyName2, partialClassAssemblyName3 };

                // Removes the old DLL so the compiler writes a fresh file at the same path.
                if (System.IO.File.Exists(currentProxyDLLPath))
                    System.IO.File.Delete(currentProxyDLLPath);
                CompileCodes(proxyCode, assembliesReferenced, currentProxyDLLPath);	
            }

            InitializeMethods(currentProxyDLLPath);
        }

        private static void InitializeMethods(string dllFile)
        {
            // Any load, type lookup or construction failure throws out of the static constructor
            // with its cause, so every later use of this class fails too.
            try
            {
                Assembly assembly = Assembly.LoadFrom(dllFile);
                // The type name must match the class the template declares. The true argument
                // makes a mismatch throw, and the catch below then reports it.
                Type type = assembly.GetType("Autodesk.SubassemblyComposer.CivilRuntime.Graben_unverbaut_Bettungstyp_3_variabel_V2021",true);
                // GetMethod matches public methods by name alone; it returns null when none exists
                // and throws when several overloads share the name.
                _DrawMethod = type.GetMethod("Draw");
                _GetLogicalNamesMethod = type.GetMethod("GetLogicalNames");
                _GetInputParametersMethod = type.GetMethod("GetInputParameters");
                _GetOutputParametersMethod = type.GetMethod("GetOutputParameters");

                _subassemblyProxy = Activator.CreateInstance(type);
            }
            catch (Exception ex) 
            {
                throw new ApplicationException("Failed to load the proxy DLL!", ex);
            }
        }

        private static void CompileCodes(string sourceCodes, string[] assembliesReferenced, string outputDLLPath)
        {
            // The third argument requests debug information, and the compiled assembly is written
            // to outputDLLPath.
            System.CodeDom.Compiler.CompilerParameters cr = new System.CodeDom.Compiler.CompilerParameters(assembliesReferenced, outputDLLPath, true); 
            cr.GenerateExecutable = false;

            using (Microsoft.CSharp.CSharpCodeProvider c = new Microsoft.CSharp.CSharpCodeProvider()) 
            { 
                System.CodeDom.Compiler.CompilerResults res = c.CompileAssemblyFromSource(cr, new string[] { sourceCodes});

                if (res.Errors.HasErrors) 
                { 
                    // Every compiler error goes into the message, one per line, and the throw
                    // happens before InitializeMethods tries to load anything.
                    throw new ApplicationException("Failed to compile assembly from source!" + Environment.NewLine + string.Join(Environment.NewLine, res.Errors.Cast<System.CodeDom.Compiler.CompilerError>())); 
                } 
	        } 
        }

        public void Draw()
        {
            // Runs on the shared proxy with no arguments; an exception thrown inside the proxy's
            // Draw arrives wrapped in a TargetInvocationException.
            _DrawMethod.Invoke(_subassemblyProxy, null);
        }
        public void GetLogicalNames()
        {
            _GetLogicalNamesMethod.Invoke(_subassemblyProxy, null);
        }
        public void GetOutputParameters()
        {
            _GetOutputParametersMethod.Invoke(_subassemblyProxy, null);
        }
        public void GetInputParameters()
        {
            _GetInputParametersMethod.Invoke(_subassemblyProxy, null);
        }
    }
}
