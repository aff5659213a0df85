/*
 * Turns a slash-delimited parameter string such as "/a=1/b=2" into a dictionary of key/value
 * pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MiraLor.WindowsStore
{
    public class StoreInstallParamsParser
    {
        const char ParamsSeparator = '/';
        const char PairSeparator = '=';

        public Dictionary<string, string> Parse(string parameters)
        {
            var result = new Dictionary<string, string>();

            if (!string.IsNullOrWhiteSpace(parameters))
            {
                // Text not starting with '/', like "a=1", yields an empty dictionary.
                if (parameters.StartsWith(ParamsSeparator.ToString()))
                {
                    var paramPairs = parameters.Split(ParamsSeparator);
                    foreach (var paramPair in paramPairs)
                    {
                        var kvArr = paramPair.Split(PairSeparator);
                        // Skips segments without exactly one '=', such as the empty leading
                        // segment or "x=y=z".
                        if (kvArr.Length == 2)
                        {
                            // Assigning by indexer lets a repeated key keep its last value.
                            result[kvArr.First()] = kvArr.Last();
                        }
                    }
                }
            }

            return result;
        }
    }
}
