/*
 * Rewrites segment labels of three shapes into one canonical string, trying each shape in turn
 * with a case-insensitive regex: S with two numbers, a pair of a/b terms with a trailing number,
 * then a single a/b term with a trailing number. NormalizeSegmentName gives a lowercase,
 * comma-separated form and mostly keeps S labels as they are. ParseSegmentName gives an uppercase,
 * underscore-joined form and also fills its ref arrays with the parsed numbers and letters. Input
 * matching no shape comes back unchanged.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

internal class Module1
{
  /// <summary>
  /// Null gives null. Of the S labels, only the separated form with two single digits is
  /// compressed, so "s1.2" becomes "S12", while "S10_2" and "S12" are returned as given.
  /// </summary>
  internal static string NormalizeSegmentName(string cktIn)
  {
    if (cktIn == null)
      return null;
    // Groups 6 and 7 capture only when the separated alternative matched. The two-digit
    // alternative fills groups 3 and 4 instead.
    MatchCollection matchCollection = new Regex("^[S](((\\d)(\\d))|((\\d+)[_.](\\d+)))$", RegexOptions.IgnoreCase).Matches(cktIn);
    if (matchCollection.Count > 0)
    {
      Match match = matchCollection[0];
      if (match.Groups[6].Captures.Count > 0)
      {
        string cktOut = match.Groups[6].Captures[0].Value;
        string cktOut1 = match.Groups[7].Captures[0].Value;
        if (cktOut.Length == 1 && cktOut1.Length == 1)
          return new StringBuilder().Append("S").Append(cktOut).Append(cktOut1).ToString();
      }
      return cktIn;
    }
    // In the pair form the slash is optional, so "A1B2_3" becomes "a1/b2,3", and the trailing
    // number keeps its digits as written.
    matchCollection = new Regex("^([ab]\\d+)/?([ab]\\d+)[,_](\\d+)$", RegexOptions.IgnoreCase).Matches(cktIn);
    if (matchCollection.Count > 0)
    {
      Match match1 = matchCollection[0];
      return new StringBuilder().Append(match1.Groups[1].Captures[0].Value.ToLower()).Append("/").Append(match1.Groups[2].Captures[0].Value.ToLower()).Append(",").Append(match1.Groups[3].Captures[0].Value).ToString();
    }
    // Single term, so "B4_7" becomes "b4,7".
    matchCollection = new Regex("^([ab]\\d+)[,_](\\d+)$", RegexOptions.IgnoreCase).Matches(cktIn);
    if (matchCollection.Count > 0)
    {
      Match match2 = matchCollection[0];
      return new StringBuilder().Append(match2.Groups[1].Captures[0].Value.ToLower()).Append(",").Append(match2.Groups[2].Captures[0].Value).ToString();
    }
    return cktIn;
  }

  /// <summary>
  /// On a match, physical and logical are replaced with new arrays. On null or no match they are
  /// left as passed in.
  /// </summary>
  internal static string ParseSegmentName(string cktIn, [In][Out] ref int[] physical, [In][Out] ref string[] logical)
  {
    string cktOut = null;
    string cktOut1 = null;
    if (cktIn == null)
      return null;
    // Both alternatives yield two numbers, so "S21" and "s2.1" each give physical {2,1}, logical
    // {"S"} and "S2_1".
    MatchCollection matchCollection = new Regex("^[S](((\\d)(\\d))|((\\d+)[_.](\\d+)))$", RegexOptions.IgnoreCase).Matches(cktIn);
    if (matchCollection.Count > 0)
    {
      Match match = matchCollection[0];
      if (match.Groups[6].Captures.Count > 0)
      {
        cktOut = match.Groups[6].Captures[0].Value;
        cktOut1 = match.Groups[7].Captures[0].Value;
      }
      else if (match.Groups[3].Captures.Count > 0)
      {
        cktOut = match.Groups[3].Captures[0].Value;
        cktOut1 = match.Groups[4].Captures[0].Value;
      }
      physical = new int[2];
      physical[0] = int.Parse(cktOut);
      physical[1] = int.Parse(cktOut1);
      logical = new string[] { "S" };
      return new StringBuilder().Append("S").Append(cktOut).Append("_").Append(cktOut1).ToString();
    }
    matchCollection = new Regex("^(([ab])(\\d+))/?(([ab])(\\d+))[,_](\\d+)$", RegexOptions.IgnoreCase).Matches(cktIn);
    if (matchCollection.Count > 0)
    {
      Match match1 = matchCollection[0];
      // physical holds the two term numbers and then the trailing one, and logical holds the two
      // letters uppercased, so "a1/b2,3" gives {1,2,3}, {"A","B"} and "A1B2_3".
      physical = new int[] { int.Parse(match1.Groups[3].Captures[0].Value), int.Parse(match1.Groups[6].Captures[0].Value), int.Parse(match1.Groups[7].Captures[0].Value) };
      logical = new string[] { match1.Groups[2].Captures[0].Value.ToUpper(), match1.Groups[5].Captures[0].Value.ToUpper() };
      // A b-then-a pair whose second number equals the trailing number collapses to the S form, so
      // "b3/a1,1" gives {3,1}, {"S"} and "S3_1".
      if (logical[0] == "B" && logical[1] == "A")
      {
        if (physical[1] == physical[2])
        {
          logical = new string[] { "S" };
          int receiverPort = physical[0];
          int sourcePort = physical[1];
          physical = new int[2];
          physical[0] = receiverPort;
          physical[1] = sourcePort;
          return new StringBuilder().Append("S").Append(receiverPort).Append("_").Append(sourcePort).ToString();
        }
      }
      return new StringBuilder().Append(match1.Groups[1].Captures[0].Value.ToUpper()).Append(match1.Groups[4].Captures[0].Value.ToUpper()).Append("_").Append(match1.Groups[7].Captures[0].Value).ToString();
    }
    matchCollection = new Regex("^(([ab])(\\d+))[,_](\\d+)$", RegexOptions.IgnoreCase).Matches(cktIn);
    if (matchCollection.Count > 0)
    {
      Match match2 = matchCollection[0];
      // Single term, so "a5,2" gives {5,2}, {"A"} and "A5_2".
      physical = new int[] { int.Parse(match2.Groups[3].Captures[0].Value), int.Parse(match2.Groups[4].Captures[0].Value) };
      logical = new string[] { match2.Groups[2].Captures[0].Value.ToUpper() };
      return new StringBuilder().Append(match2.Groups[1].Captures[0].Value.ToUpper()).Append("_").Append(match2.Groups[4].Captures[0].Value).ToString();
    }
    return cktIn;
  }
}
