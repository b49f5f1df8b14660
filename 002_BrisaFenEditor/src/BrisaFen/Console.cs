/*
 * Writes Unity console messages with an indent string placed before the text and after every
 * newline, plus a trailing line break; LogFormat indents the template before Unity substitutes the
 * arguments.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BrisaFen
{
    public static class Console
    {
        private static string _indent;

        public enum Priority { Low, Medium, High }
        public static readonly Priority PriorityFilter = Priority.High;

        private static int _indentCount = 0;
        private static Stack<int> _groupStack = new Stack<int>();

        public static void LogFormat(string message, params object[] args) {
            Debug.LogFormat(IndentMultiLine(message) + "\n", args);
        }

        public static void LogWarning(object message, Object context = null) {
            Debug.LogWarning(IndentMultiLine(message) + "\n", context);
        }

        private static string IndentMultiLine(object message)
        {
            // A null _indent adds nothing, since C# string concatenation treats null as empty.
            return (_indent + message).Replace("\n", "\n" + _indent);
        }
    }
}
