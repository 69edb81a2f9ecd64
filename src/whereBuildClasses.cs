/*
 * Turns one criterion into a complete SQLite select over the catalog's Adobe_images table,
 * returning the same nine columns for every kind of condition. Each class handles one kind of
 * criterion: width of uncropped pictures, colour versus grayscale treatment, or IPTC location
 * text. Numbers are re-rendered through numericValue, and text has its single quotes doubled
 * before it is placed in the SQL string.
 */
using System;
using System.Linq;

namespace LRDisplay
{
    class whereWidthCropped
    {
        /// <summary>
        /// fileWidth is compared for orientation AB or CD and fileHeight for BC or DA, and rows
        /// with any other orientation value never match. Only rows whose croppedWidth is
        /// 'uncropped' qualify.
        /// </summary>
        public String buildWidthCropped(criterion workingCriterion)
        {
            String pictureQuery = "select ai.id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick from Adobe_images ai join Adobe_ImageDevelopSettings ds on ai.id_local = ds.image where ";
            // An unparsable or null bound becomes the SQL literal null, and a comparison with null
            // is never true, so the query then returns no rows.
            String value = numericValue(workingCriterion.value);
            String value2 = numericValue(workingCriterion.value2);
            switch (workingCriterion.operation)
            {
                case "==": pictureQuery = pictureQuery + "(((orientation == 'AB' or orientation == 'CD') and ai.fileWidth = " + value + ") or ((orientation == 'BC' or orientation == 'DA' )and ai.fileHeight = " + value + ")) and ds.croppedWidth == 'uncropped'"; break;
                case "!=": pictureQuery = pictureQuery + "(((orientation == 'AB' or orientation == 'CD') and ai.fileWidth != " + value + ") or ((orientation == 'BC' or orientation == 'DA' )and ai.fileHeight != " + value + ")) and ds.croppedWidth == 'uncropped'"; break;
                case ">": pictureQuery = pictureQuery + "(((orientation == 'AB' or orientation == 'CD') and ai.fileWidth > " + value + ") or ((orientation == 'BC' or orientation == 'DA' )and ai.fileHeight > " + value + ")) and ds.croppedWidth == 'uncropped'"; break;
                case "<": pictureQuery = pictureQuery + "(((orientation == 'AB' or orientation == 'CD') and ai.fileWidth < " + value + ") or ((orientation == 'BC' or orientation == 'DA' )and ai.fileHeight < " + value + ")) and ds.croppedWidth == 'uncropped'"; break;
                case ">=": pictureQuery = pictureQuery + "(((orientation == 'AB' or orientation == 'CD') and ai.fileWidth >= " + value + ") or ((orientation == 'BC' or orientation == 'DA' )and ai.fileHeight >= " + value + ")) and ds.croppedWidth == 'uncropped'"; break;
                case "<=": pictureQuery = pictureQuery + "(((orientation == 'AB' or orientation == 'CD') and ai.fileWidth <= " + value + ") or ((orientation == 'BC' or orientation == 'DA' )and ai.fileHeight <= " + value + ")) and ds.croppedWidth == 'uncropped'"; break;
                // The range is inclusive: value 1000 and value2 2000 match sizes 1000 through
                // 2000.
                case "in": pictureQuery = pictureQuery + "(((orientation == 'AB' or orientation == 'CD') and ai.fileWidth >= " + value + " and ai.fileWidth <= " + value2 + ") or ((orientation == 'BC' or orientation == 'DA' )and ai.fileHeight >= " + value + " and ai.fileHeight <= " + value2 + ")) and ds.croppedWidth == 'uncropped'"; break;
            }
            return pictureQuery;
        }

        /// <summary>
        /// Re-renders the text as an invariant-culture decimal, accepting surrounding spaces, a
        /// sign and an exponent. For example, " 35 " gives 35, and "abc" or null gives the SQL
        /// literal null.
        /// </summary>
        private static string numericValue(string text)
        {
            decimal number;
            if (text != null && Decimal.TryParse(text.Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number))
            {
                return number.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            return "null";
        }

    }




    class whereTreatment
    {
        public String buildTreatment(criterion workingCriterion)
        {
            // The operation is placed unchanged between grayscale and the flag. Value "color" is
            // compared with 0 and any other value with 1, so operation == with value color gives
            // grayscale == 0.
            string pictureQuery = "select ai.id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick from Adobe_images ai join Adobe_imageDevelopSettings ds on ai.id_local = ds.image where grayscale " + workingCriterion.operation + " ";
            if (workingCriterion.value == "color")
            {
                pictureQuery = pictureQuery + "0";
            }
            else
            {
                pictureQuery = pictureQuery + "1";
            }

            return (pictureQuery);
        }

    }

    class whereLocation
    {
        public String buildLocation(criterion workingCriterion)
        {
            // The left joins keep pictures with no IPTC row or no location; for those, lc.value is
            // null.
            string pictureQuery = "select ai.id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick from Adobe_images ai left join AgHarvestedIptcMetadata ip on ai.id_local = ip.image left join AgInternedIptcLocation lc on ip.locationRef = lc.id_local where ";
            // Doubling single quotes keeps text like O'Hare inside the SQL literal. A null value
            // gives '' in the == and != forms but makes the word-splitting cases throw.
            string searchValue = escapeQuotes(workingCriterion.value);
            switch (workingCriterion.operation)
            {
                case ("=="):
                    {
                        // SQLite's is and is not compare like = and != but treat null as a value,
                        // so != also keeps pictures with no location.
                        pictureQuery = pictureQuery + "lc.value is '" + searchValue + "'";
                        break;
                    }
                case ("!="):
                    {
                        pictureQuery = pictureQuery + "lc.value is not '" + searchValue + "'";
                        break;
                    }
                case ("any"):
                    {
                        pictureQuery = pictureQuery + "lc.value like '%" + searchValue + "%'";
                        break;
                    }
                case ("all"):
                    {
                        // Every space-separated word must appear, and "and " goes after each word
                        // but the last, so "new york" gives lc.value like '%new%' and lc.value
                        // like '%york%'. A double space yields an empty word whose '%%' pattern
                        // matches any non-null value.
                        String[] words = searchValue.Split(' ');
                        int numberOfWords = words.Length;

                        foreach (string word in words)
                        {
                            pictureQuery = pictureQuery + "lc.value like '%" + word + "%' ";
                            if (numberOfWords != 1)
                            {
                                pictureQuery = pictureQuery + "and ";
                                numberOfWords--;
                            }
                        }
                        break;
                    }
                case ("words"):
                    {
                        String[] words = searchValue.Split(' ');
                        int numberOfWords = words.Length;

                        foreach (string word in words)
                        {
                            // Matches each word as a whole word: in the middle, at the start, at
                            // the end, or as the entire value.
                            pictureQuery = pictureQuery + "(lc.value like '% " + word + " %' or lc.value like '" + word + " %' or lc.value like '% " + word + "' or lc.value = '" + word + "')";
                            if (numberOfWords != 1)
                            {
                                pictureQuery = pictureQuery + "and ";
                                numberOfWords--;
                            }
                        }
                        break;
                    }
                case ("noneOf"):
                    {
                        // A picture with no location is included. Each word adds an "and not like"
                        // term, so the picture is kept only if every word is absent.
                        pictureQuery = pictureQuery + "lc.value is null or ";
                        String[] words = searchValue.Split(' ');
                        int numberOfWords = words.Length;

                        foreach (string word in words)
                        {
                            pictureQuery = pictureQuery + "not (lc.value like '%" + word + "%')";
                            if (numberOfWords != 1)
                            {
                                pictureQuery = pictureQuery + "and ";
                                numberOfWords--;
                            }
                        }
                        break;
                    }
                case ("beginsWith"):
                    {
                        // Matches the text at the start of the value or right after a space, '&'
                        // or '('.
                        pictureQuery = pictureQuery + "lc.value like '" + searchValue + "%' or lc.value like '% " + searchValue + "%' or lc.value like '%&" + searchValue + "%' or lc.value like '%(" + searchValue + "%'";
                        break;
                    }
                case ("endsWith"):
                    {
                        // Matches the text at the end of the value or just before a space, '&' or
                        // ')'.
                        pictureQuery = pictureQuery + "lc.value like '%" + searchValue + "' or lc.value like '%" + searchValue + " %' or lc.value like '%" + searchValue + "&%' or lc.value like '%" + searchValue + ")%'";
                        break;
                    }
            }

            return (pictureQuery);
        }

        /// <summary>
        /// Doubles each single quote, which is how SQL writes one inside a literal; null passes
        /// through as null.
        /// </summary>
        private static string escapeQuotes(string text)
        {
            return text == null ? null : text.Replace("'", "''");
        }

    }
}
