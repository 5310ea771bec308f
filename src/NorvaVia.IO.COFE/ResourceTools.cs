/*
 * Opens a resource embedded in a named assembly. The manifest name is assemblyName plus a dot plus
 * fileName, so Foo.Res with icon.png looks up Foo.Res.icon.png.
 */
using System;
using System.Reflection;
using System.IO;

namespace NorvaVia.IO.COFE
{
    public static class ResourceTools
    {
        public static Stream GetEmbeddedFile(String assemblyName, String fileName)
        {
            try
            {
                Assembly assembly = Assembly.Load(assemblyName);
                Stream returnValue = assembly.GetManifestResourceStream(assemblyName + "." + fileName);
                if (returnValue == null)
                    throw new Exception("Could not locate embedded resource '" + fileName + "' in assembly '" + assemblyName + "'");
                return returnValue;
            }
            catch (Exception ex)
            {
                // Every failure, whether loading the assembly or finding no resource, is rethrown
                // as a plain Exception whose message starts with the assembly name. Only the
                // message carries over.
                throw new Exception(assemblyName + ": " + ex.Message);
            }
        }
    }
}
