using Microsoft.CodeAnalysis;
using System;
using System.Collections.Generic;

namespace SourceModel
{
    /// <summary>
    /// One static table of the syntax nodes whose resolution failed, so that they are not resolved
    /// again. Not thread-safe: the model is built and read on one thread.
    /// </summary>
    public static class HashTable
    {
        private static Dictionary<SyntaxNode, Object> table = new Dictionary<SyntaxNode, Object>();

        public static Boolean query(SyntaxNode node)
        {
            return table.ContainsKey(node);
        }

        public static void add(SyntaxNode node, Object value)
        {
            table[node] = value;
        }
    }
}
