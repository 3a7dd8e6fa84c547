/*
 * Parses command-line options of the form -name, /name or --name, optionally followed by ':' or
 * '=' and a value. The results go into a case-insensitive StringDictionary that is read through
 * the indexer. Extract must run before the indexer is used, so the parameterless constructor needs
 * a later Extract call.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Specialized;

namespace mivevio.reader.api.App.Helpers
{
    public sealed class CLArguments
    {
        private StringDictionary Parameters;
        public CLArguments(string Args)
        {
            // Splits the text on whitespace while keeping quoted runs whole, then drops the first
            // token, so the input must contain at least one token.
            Regex Spliter = new Regex(@"(['\""][^""]+['\""])\s*|([^\s]+)\s*",
                    RegexOptions.IgnoreCase | RegexOptions.Compiled);
            var ma = Spliter.Matches(Args);
            string[] mata = new string[ma.Count - 1];
            for (int i = 1; i < ma.Count; i++)
                mata[i - 1] = ma[i].Value.Trim();
            Extract(mata);
        }

        public CLArguments(string[] Args)
        {
            Extract(Args);
        }

        public CLArguments()
        { }

        public void Extract(string[] Args)
        {
            Parameters = new StringDictionary();
            Regex Spliter = new Regex(@"^([/-]|--){1}(?<name>\w+)([:=])?(?<value>.+)?$",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);
            char[] TrimChars = { '"', '\'' };

            string Parameter = null;

            foreach (string Txt in Args)
            {
                var Match = Spliter.Match(Txt);
                if (!Match.Success)
                {
                    if (Parameter != null)
                        Parameters[Parameter] = Txt.Trim(TrimChars);
                    continue;
                }

                // Trim matching quotes
                Parameter = Match.Groups["name"].Value;
                // Add throws if the same option name appears twice.
                Parameters.Add(Parameter, Match.Groups["value"].Value.Trim(TrimChars));
            }
        }
        public string this[string Param]
        {
            get
            {
                return (Parameters[Param]);
            }
        }
    }
}
