/*
 * Declares an empty parser class with only a parameterless constructor.
 */
namespace NorvaVia.IO.COFE.Script
{
    public class ScriptParser
    {
        public ScriptParser()
        {
        }
    }
}
