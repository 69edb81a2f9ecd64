/*
 * Builds a SQLite select that filters images by their IPTC country name, reached through left
 * joins from Adobe_images to the harvested metadata and then to the interned country table.
 * Because the joins are left joins, images with no metadata or no country stay in the row set with
 * co.value null. Single-value operations quote the escaped value once. Multi-word operations split
 * the raw value on spaces and join one condition per word with "and".
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Data.SQLite;
using System.Data.SqlClient;
using RALVORIA.Security;
using log4net;
using ImageMagick;
using System.Drawing.Imaging;

namespace LRDisplay {
    class whereCountry {
         public string buildCountry(criterion workingCriterion) {

                    string where_Sql = "select ai.id_local, captureTime, touchTime, orientation, rating, fileFormat, colorLabels, rootFile, pick " +
                        "from Adobe_images ai " +
                        "left join AgHarvestedIptcMetadata ip on ai.id_local = ip.image " +
                        "left join AgInternedIptcCountry co on ip.countryRef = co.id_local where ";

                String[] myStrings;
                int string_cnt = 0;
                // Escaped once for single-value operations; the split operations escape each word
                // from the unescaped value instead.
                string value = escapeValue(workingCriterion.value);

                switch (workingCriterion.operation) {
                    case "==":
                        // SQLite's "is" compares like = but treats two nulls as equal, so "is not"
                        // also keeps images with no country.
                        where_Sql += "co.value is '" + value + "'";
                        break;
                    case "!=":
                        where_Sql += "co.value is not '" + value + "'";
                        break;
                    case ("any"):
                        where_Sql += "co.value like '%" + value + "%'";
                        break;
                    case ("all"):
                        // Split(' ') turns repeated spaces into empty words, giving like '%%',
                        // which matches any non-null country.
                        myStrings = workingCriterion.value.Split(' ');
                        string_cnt = myStrings.Length;
                        foreach (string s in myStrings) {
                            where_Sql += "co.value like '%" + escapeValue(s) + "%' ";
                            // The counter adds "and " after every word but the last; "New Zealand"
                            // gives two like tests joined by and.
                            if (string_cnt > 1) {
                                where_Sql += "and ";
                                string_cnt--;
                            }
                        }
                        break;
                    case("words"):
                        myStrings = workingCriterion.value.Split(' ');
                        string_cnt = myStrings.Length;
                        foreach (string s in myStrings) {
                            string word = escapeValue(s);
                            // Four patterns match the word between spaces, at the start, at the
                            // end, or as the whole value; "Zealand" matches "New Zealand" through
                            // the third.
                            where_Sql += "(co.value like '% " + word + " %' or co.value like '" + word + " %' or co.value like '% " + word + "' or co.value = '"+ word +"')";
                            if (string_cnt > 1) {
                                where_Sql += "and ";
                                string_cnt--;
                            }
                        }
                        break;
                     case ("noneOf"):
                        // AND binds tighter than OR in SQLite, so this reads as no country or
                        // every word absent.
                        where_Sql = where_Sql + "co.value is null or ";
                        myStrings = workingCriterion.value.Split(' ');
                        string_cnt = myStrings.Length;
                        foreach (string s in myStrings) {
                            where_Sql += "not (co.value like '%" + escapeValue(s) + "%')";
                            if (string_cnt > 1) {
                                where_Sql += "and ";
                                string_cnt--;
                            }
                        }
                        break;
                    case ("beginsWith"):
                        // Matches the value at the very start or right after a space, "&" or "(".
                        where_Sql += "co.value like '" + value +
                            "%' or co.value like '% " + value +
                            "%' or co.value like '%&" + value +
                            "%' or co.value like '%(" + value +
                            "%'";
                        break;
                    case ("endsWith"):
                        // Mirror of beginsWith: the value at the very end or right before a space,
                        // "&" or ")".
                        where_Sql += "co.value like '%" + value +
                            "' or co.value like '%" + value +
                            " %' or co.value like '%" + value +
                            "&%' or co.value like '%" + value +
                            ")%'";
                        break;
                    }

            return where_Sql;

        }

        private static string escapeValue(string text) {
            return text == null ? text : text.Replace("'", "''");
        }
    }
}
