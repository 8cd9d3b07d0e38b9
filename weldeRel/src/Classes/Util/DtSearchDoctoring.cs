/*
 * Turns user search text into dtSearch query syntax. DoctorAndTokenizeText dispatches on the
 * criteria string: the three wildcard criteria go to DocterSearchTextFromCriteria, and "Default"
 * goes to DoctorSearchText and then Tokenize. DoctorSearchText lowercases the text, strips
 * reserved characters, operator words and noise words, and stars each word; Tokenize then joins
 * the starred words with an operator. Every word pattern frames a word with (^|\s) and (\s|$), and
 * a match consumes those spaces, so each method first doubles every space so that neighbouring
 * words each keep one. StringBuilder.Replace changes every occurrence of the matched text at once.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace weldeRel.Classes.Util
{
    public class DtSearchDoctoring
    {
        /// <summary>
        /// DoctorAndTokenizeText prepares the search text for dtSearch.
        /// "Begins With", "Ends With" and "Contains" add wildcards to the words.
        /// "Default" removes reserved characters, operators and noise words,
        /// adds a trailing wildcard to each word and joins the words with AND.
        /// Any other criteria returns the text unchanged.
        /// </summary>
        /// <param name="searchText"></param>
        /// <param name="searchCriteria"></param>
        /// <returns></returns>
        public static string DoctorAndTokenizeText(string searchText, string searchCriteria)
        {
            if (string.IsNullOrEmpty(searchText)) return searchText;

            if (searchCriteria == "Begins With"
                || searchCriteria == "Ends With"
                || searchCriteria == "Contains")
            {
                return DocterSearchTextFromCriteria(searchText, searchCriteria);
            }
            if (searchCriteria == "Default")
            {
                return Tokenize(DoctorSearchText(searchText));
            }
            return searchText;
        }

        private static string DocterSearchTextFromCriteria(string searchText, string searchCriteria)
        {
            // Example for Begins With: "Foo bar" becomes "foo  bar", matches "foo " and " bar",
            // and ends as "foo* bar*". With single spaces, "bar" would have no space left in front
            // of it and would stay unstarred.
            var tmpSearchText = new StringBuilder(searchText.Trim().ToLower().Replace(" ", "  "));
            switch (searchCriteria)
            {
                case "Begins With":
                    // Only words of two or more characters from a-z, 0-9, _ and @ get a wildcard;
                    // single characters and words with other characters pass through unchanged.
                    var begindRegex = new Regex(@"(^|\s)[a-z0-9_@]{2,}(\s|$)");
                    foreach (Match match in begindRegex.Matches(tmpSearchText.ToString()))
                    {
                        tmpSearchText.Replace(match.Value, match.Value.Trim() + @"* ");
                    }
                    break;
                case "Ends With":
                    // Example: "foo bar" gives "*foo *bar".
                    var endsRegex = new Regex(@"(^|\s)[a-z0-9_@]{2,}(\s|$)");
                    foreach (Match match in endsRegex.Matches(tmpSearchText.ToString()))
                    {
                        // The match loses its surrounding spaces, so one is added back after the
                        // word, as "Begins With" does, to keep it apart from the next word.
                        tmpSearchText.Replace(match.Value, @"*" + match.Value.Trim() + " ");
                    }
                    break;
                case "Contains":
                    // The whole text is wrapped once, not word by word, so "foo bar" gives "*foo
                    // bar*" and keeps the doubled inner space.
                    tmpSearchText.Replace(tmpSearchText.ToString(), "*" + tmpSearchText.ToString().Trim() + "* ");
                    break;
            }

            // The trim drops the space that each replacement leaves after the last word.
            return tmpSearchText.ToString().Trim();
        }

        public static string DoctorSearchText(string searchText, string searchCriteria)
        {
            // "Equal to" leaves the text untouched, as does null or empty input.
            if (string.IsNullOrEmpty(searchText) || searchCriteria == "Equal to") return searchText;

            var newSearchText = new StringBuilder(searchText.Trim().ToLower().Replace(" ", "  "));

            /* Truncated part numbers such as w/09 are removed from the search text.
             */
            var pageRegEx = new Regex(@"(^|\s)[w][/][0-9]+(\s|$)");
            // This pass runs before the punctuation pass, because that pass would turn the slash
            // into spaces and leave "w" and "09" behind as separate words.
            foreach (Match match in pageRegEx.Matches(newSearchText.ToString()))
            {
                newSearchText.Replace(match.Value, string.Empty);
            }

            // Each reserved character becomes two spaces, so "a-b" ends as the separate words "a"
            // and "b". _ and @ are not in the set and stay as word characters.
            var regex = new Regex(@"[!#\$%\^&\*\(\)\-\+=\{\}\[\]\|\\:;""'<,>\.\?/~`]");
            foreach (Match match in regex.Matches(newSearchText.ToString()))
            {
                newSearchText.Replace(match.Value, "  ");
            }

            // Operator words are removed only as whole words: with doubled spaces, "x  and  y"
            // loses " and " and becomes "x  y", while "band" is untouched.
            var andRegEx = new Regex(@"(^|\s)and(\s|$)");
            foreach (Match match in andRegEx.Matches(newSearchText.ToString()))
            {
                newSearchText.Replace(match.Value, string.Empty);
            }

            var orRegEx = new Regex(@"(^|\s)or(\s|$)");
            foreach (Match match in orRegEx.Matches(newSearchText.ToString()))
            {
                newSearchText.Replace(match.Value, string.Empty);
            }

            var notRegEx = new Regex(@"(^|\s)not(\s|$)");
            foreach (Match match in notRegEx.Matches(newSearchText.ToString()))
            {
                newSearchText.Replace(match.Value, string.Empty);
            }

            var toRegEx = new Regex(@"(^|\s)to(\s|$)");
            foreach (Match match in toRegEx.Matches(newSearchText.ToString()))
            {
                newSearchText.Replace(match.Value, string.Empty);
            }

            var containsRegEx = new Regex(@"(^|\s)contains(\s|$)");
            foreach (Match match in containsRegEx.Matches(newSearchText.ToString())) 
            {
                newSearchText.Replace(match.Value, string.Empty);
            }

            // Noise words are removed after the operator words, on text that now holds only
            // lowercase word characters and spaces.
            newSearchText = new StringBuilder(RemoveWordsFromNoiseList(newSearchText));

            // Words of two or more characters get a trailing *. Single characters stay bare, and
            // Tokenize's second pattern is what picks them up.
            var wildcardRegEx = new Regex(@"(^|\s)[a-z0-9_@]{2,}(\s|$)");
            foreach (Match match in wildcardRegEx.Matches(newSearchText.ToString()))
            {
                newSearchText.Replace(match.Value, match.Value.Trim() + @"* ");
            }

            return newSearchText.ToString().Trim();
        }

        /// <summary>
        /// Runs the same steps as the two-argument overload, without the "Equal to" pass-through;
        /// DoctorAndTokenizeText calls this one for "Default".
        /// </summary>
        public static string DoctorSearchText(string searchText)
        {
            if (string.IsNullOrEmpty(searchText)) return searchText;

            var newSearchText = new StringBuilder(searchText.Trim().ToLower().Replace(" ", "  "));

            /* Truncated part numbers such as w/09 are removed from the search text.
             */
            var pageRegEx = new Regex(@"(^|\s)[w][/][0-9]+(\s|$)");
            foreach (Match match in pageRegEx.Matches(newSearchText.ToString()))
            {
                newSearchText.Replace(match.Value, string.Empty);
            }

            var regex = new Regex(@"[!#\$%\^&\*\(\)\-\+=\{\}\[\]\|\\:;""'<,>\.\?/~`]");
            foreach (Match match in regex.Matches(newSearchText.ToString()))
            {
                newSearchText.Replace(match.Value, "  ");
            }

            var andRegEx = new Regex(@"(^|\s)and(\s|$)");
            foreach (Match match in andRegEx.Matches(newSearchText.ToString()))
            {
                newSearchText.Replace(match.Value, string.Empty);
            }

            var orRegEx = new Regex(@"(^|\s)or(\s|$)");
            foreach (Match match in orRegEx.Matches(newSearchText.ToString()))
            {
                newSearchText.Replace(match.Value, string.Empty);
            }

            var notRegEx = new Regex(@"(^|\s)not(\s|$)");
            foreach (Match match in notRegEx.Matches(newSearchText.ToString()))
            {
                newSearchText.Replace(match.Value, string.Empty);
            }

            var toRegEx = new Regex(@"(^|\s)to(\s|$)");
            foreach (Match match in toRegEx.Matches(newSearchText.ToString()))
            {
                newSearchText.Replace(match.Value, string.Empty);
            }

            var containsRegEx = new Regex(@"(^|\s)contains(\s|$)");
            foreach (Match match in containsRegEx.Matches(newSearchText.ToString()))
            {
                newSearchText.Replace(match.Value, string.Empty);
            }

            newSearchText = new StringBuilder(RemoveWordsFromNoiseList(newSearchText));

            var wildcardRegEx = new Regex(@"(^|\s)[a-z0-9_@]{2,}(\s|$)");
            foreach (Match match in wildcardRegEx.Matches(newSearchText.ToString()))
            {
                newSearchText.Replace(match.Value, match.Value.Trim() + @"* ");
            }

            return newSearchText.ToString().Trim();
        }

        public static string Tokenize(string text, string searchCriteria)
        {
            // "Equal to" returns the text unchanged.
            if (string.IsNullOrEmpty(text) || searchCriteria == "Equal to")
                return text;

            var newSearchText = text.Replace(" ", "  ");

            var tokens = new StringBuilder();

            // tag all words that end with * and all single characters except #
            var tokenRegEx = new Regex(@"((^|\s)[a-z0-9_@]+(\*))|((^|\s)[a-z0-9_@]{1}(\s|$))");

            // "Contains" and "Default" join tokens with OR. The comparisons are case-sensitive, so
            // only the exact string "Ends with" reaches the final branch, and any other value
            // joins tokens with AND.
            if (searchCriteria == "Contains" || searchCriteria == "Default")
            {
                foreach (Match match in tokenRegEx.Matches(newSearchText))
                {
                    // OrOrBlank gets the current length, so the first token has no operator in
                    // front of it.
                    tokens.AppendFormat(@"{0} {1}", OrOrBlank(tokens.Length), match.Value.Trim());
                }
            }
            else if (searchCriteria != "Ends with")
            {
                foreach (Match match in tokenRegEx.Matches(newSearchText))
                {
                    tokens.AppendFormat(@"{0} {1}", AndOrBlank(tokens.Length), match.Value.Trim());
                }
            }
            // If the search criteria is "ends with" then we just want to return whatever was in the query box
            else
            {
                tokens.Append(text);
            }

            return tokens.ToString();
        }

        public static string Tokenize(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            
            var newSearchText = text.Replace(" ", "  ");

            var tokens = new StringBuilder();

            // tag all words that end with * and all single characters except #
            var tokenRegEx = new Regex(@"((^|\s)[a-z0-9_@]+(\*))|((^|\s)[a-z0-9_@]{1}(\s|$))");

            // Only starred words and lone single characters become tokens, and anything else is
            // dropped. Example: "foo* bar* x" gives " foo* AND  bar* AND  x", because the format
            // puts a space before each token.
            foreach (Match match in tokenRegEx.Matches(newSearchText))
            {
                tokens.AppendFormat(@"{0} {1}", AndOrBlank(tokens.Length), match.Value.Trim());
            }

            return tokens.ToString();
        }

        private static string RemoveWordsFromNoiseList(StringBuilder newSearchText)
        {
            StringBuilder tmpSearchText = new StringBuilder(newSearchText.ToString());
            // This check keeps an empty list from producing an empty pattern, which would match at
            // every position.
            if (weldeRel.Data.NoiseWords.List().Count > 0)
            {
                var regexString = new StringBuilder();
                var cnt = 0;
                foreach (var word in weldeRel.Data.NoiseWords.List())
                {
                    ++cnt;
                    // Each word becomes a whole-word alternative joined by |; for the words a and
                    // the, the pattern is ((^|\s)a(\s|$))|((^|\s)the(\s|$)). Words are inserted
                    // unescaped, so they are read as regex syntax.
                    regexString.Append(string.Format(@"((^|\s){0}(\s|$))" + (cnt != weldeRel.Data.NoiseWords.List().Count ? @"|" : string.Empty), word));
                }

                var regex = new Regex(regexString.ToString());
                foreach (Match match in regex.Matches(tmpSearchText.ToString()))
                {
                    tmpSearchText.Replace(match.Value, string.Empty);
                }
            }
            return tmpSearchText.ToString();
        }

        public static string AndOrBlank(long length)
        {
            // Returns empty for the first token, when nothing has been appended yet, and " AND "
            // before every later one.
            return length <= 0 ? string.Empty : " AND ";
        }

        public static string OrOrBlank(long length)
        {
            return length <= 0 ? string.Empty : " OR ";
        }
    }
}
