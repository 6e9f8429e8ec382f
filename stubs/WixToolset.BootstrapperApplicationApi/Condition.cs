// Stand-in for WixToolset.BootstrapperApplicationApi (no registry serves it): the plain evaluation of
// bundle conditions behind IEngine.EvaluateCondition, written for what a bundle's start-up conditions
// need: variables, quoted texts, numbers and versions (v1.2), the comparisons = <> < > <= >=, NOT, AND,
// OR and parentheses.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace WixToolset.BootstrapperApplicationApi
{
    internal sealed class Condition
    {
        /// <summary>
        /// A case-insensitive comparison such as Name ~= "x" throws FormatException in this stub,
        /// because ~ becomes a token of its own that no rule takes. Burn evaluates such
        /// comparisons.
        /// </summary>
        private static readonly Regex Token = new Regex(@"\G\s*(\(|\)|<>|<=|>=|=|<|>|""[^""]*""|[^\s()<>=""]+)\s*");

        private readonly List<string> m_tokens;
        private readonly IEngine m_engine;
        private int m_pos;

        private Condition(List<string> tokens, IEngine engine)
        {
            m_tokens = tokens;
            m_engine = engine;
        }

        /// <summary>An empty condition is true; one that does not parse throws FormatException.</summary>
        public static bool Evaluate(string condition, IEngine engine)
        {
            if (string.IsNullOrWhiteSpace(condition))
                return true;
            var matches = Token.Matches(condition).Cast<Match>().ToList();
            if (matches.Sum(m => m.Length) != condition.Length)
                throw new FormatException("Condition does not parse: " + condition);
            var parser = new Condition(matches.Select(m => m.Groups[1].Value).ToList(), engine);
            var result = parser.Or();
            if (parser.m_pos != parser.m_tokens.Count)
                throw new FormatException("Condition does not parse: " + condition);
            return result;
        }

        private string Peek => m_pos < m_tokens.Count ? m_tokens[m_pos] : null;

        private bool Accept(string token)
        {
            if (!string.Equals(Peek, token, StringComparison.OrdinalIgnoreCase))
                return false;
            m_pos++;
            return true;
        }

        private string Next() => Peek != null ? m_tokens[m_pos++] : throw new FormatException("Condition ends early.");

        private bool Or()
        {
            var value = And();
            while (Accept("OR"))
                value = And() | value;
            return value;
        }

        private bool And()
        {
            var value = Not();
            while (Accept("AND"))
                value = Not() & value;
            return value;
        }

        private bool Not()
        {
            if (Accept("NOT"))
                return !Not();
            if (Accept("("))
            {
                var value = Or();
                if (!Accept(")"))
                    throw new FormatException("Missing ).");
                return value;
            }

            var left = Operand(out var leftIsVersion);
            var op = Peek;
            if (op == null || !"= <> < > <= >=".Split(' ').Contains(op))
                return !string.IsNullOrEmpty(left) && left != "0";
            m_pos++;
            var right = Operand(out var rightIsVersion);
            var order = Compare(left ?? string.Empty, right ?? string.Empty, leftIsVersion || rightIsVersion);
            switch (op)
            {
                case "=": return order == 0;
                case "<>": return order != 0;
                case "<": return order < 0;
                case ">": return order > 0;
                case "<=": return order <= 0;
                default: return order >= 0;
            }
        }

        /// <summary>A quoted text, a number, a version (v1.2) or a variable's value (null when not set).</summary>
        private string Operand(out bool isVersion)
        {
            var token = Next();
            isVersion = false;
            if (token.StartsWith("\""))
                return token.Trim('"');
            if (token.Length > 1 && (token[0] == 'v' || token[0] == 'V') && char.IsDigit(token[1]))
            {
                isVersion = true;
                return token.Substring(1);
            }
            if (char.IsDigit(token[0]) || token[0] == '-')
                return token;
            return m_engine.ContainsVariable(token) ? m_engine.GetVariableString(token) : null;
        }

        private static int Compare(string left, string right, bool asVersion)
        {
            if (asVersion)
            {
                Version.TryParse(left.TrimStart('v', 'V'), out var l);
                Version.TryParse(right.TrimStart('v', 'V'), out var r);
                return Comparer<Version>.Default.Compare(l, r);
            }
            if (long.TryParse(left, out var ln) && long.TryParse(right, out var rn))
                return ln.CompareTo(rn);
            return string.CompareOrdinal(left, right);
        }
    }
}
