/*
 * Carries one metadata entry as three plain strings (group, property and value) with no checks.
 */
using System.Data.OleDb;

namespace NorvaVia.IO.COFE.UserControls
{
    public class Metadata
    {
        /// <summary>
        /// Each backing field stays null until its property is set, and setters store values
        /// unchanged.
        /// </summary>
        private string _group;
        private string _property;
        private string _value;
        public string Group { get => _group; set => _group = value; }
        public string Property { get => _property; set => _property = value; }
        public string Value { get => _value; set => _value = value; }
    }
}
