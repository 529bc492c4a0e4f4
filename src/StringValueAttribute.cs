/*
 * Attaches a fixed string to any kind of code element; Value returns the string given to the
 * constructor, unchanged.
 */
using System;

namespace MSReportingTest
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class StringValueAttribute : System.Attribute
    {
        //Attributes
        private string _value;

        public StringValueAttribute(string value)
        {
            _value = value;
        }

        public string Value
        {
            get { return _value; }
        }
    }
}
