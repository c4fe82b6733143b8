/*
 * Extension methods that read numbers out of a string dictionary, returning the caller's default
 * when the key is absent or the text does not parse.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
public static class DictionaryStringStringExt
{
    //the extension methods are defined in a static class
    public static double GetDouble(this Dictionary<string, string> aDict, string aKey, double aDefault)
    {
        string val;
        if (!aDict.TryGetValue(aKey, out val))
            return aDefault;
        double v;
       // Invariant culture makes "1.5" parse as 1.5 in any locale, while "1,5" fails and yields
       // aDefault.
       if (!double.TryParse(val, NumberStyles.Float|NumberStyles.AllowLeadingWhite| NumberStyles.AllowTrailingWhite , CultureInfo.InvariantCulture, out v))
            return aDefault;
        return v;
    }

    public static int GetInt(this Dictionary<string, string> aDict, string aKey, int aDefault)
    {
        string val;
        if (!aDict.TryGetValue(aKey, out val))
            return aDefault;
        int v;
        // Decimals such as "12.0" are rejected here and also fall back to aDefault.
        if (!int.TryParse(val, NumberStyles.Integer | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, CultureInfo.InvariantCulture, out v))
            return aDefault;
        return v;
    }
}
