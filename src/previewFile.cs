using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Data;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;
using System.Globalization;
using log4net;

namespace LRDisplay
{
    /// <summary>
    /// Handles manipualtion of Lightroom preview files
    /// </summary>
    class previewFile
    {     
        // Logging
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        // Get full size JPEG image
        /// <summary>
        /// Extracts a jpeg view of the image from a Lightroom preview file
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <returns></returns>
        public static byte[] GetJPG(string filename)
        {
            try
            {
                // Open Lightroom preview file
                using (FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read))
                {
                    // The whole file is read into memory. Lengths over int.MaxValue fail at the
                    // cast on the next line.
                    byte[] fileBytes = new byte[fileStream.Length];
                    int bytesLeft = (int)fileStream.Length;
                    int offset = 0;
                    int bytesRead = 0;
                    int offsetInFile;
                    int levelOffset = 0;
                    int levelInitialOffset = 0;
                    string levelHeader = "";

                    // Read file contents
                    while (bytesLeft > 0)
                    {
                        bytesRead = fileStream.Read(fileBytes, offset, bytesLeft);
                        if (bytesRead == 0)
                        {
                            break;
                        }
                        offset += bytesRead;
                        bytesLeft -= bytesRead;
                    }

                    // Go to the section of the file with the preview data 
                    // This should be the last jpeg image in the preview file
                    // Hopefully, Adobe will not change this 
                    levelInitialOffset = 8;
                    // If no marker exists the search ends after level_0, and the bytes after the
                    // first seven are handed on, which the image reader then refuses.
                    do
                    {
                        // Find 'level_x'
                        levelInitialOffset--;
                        levelHeader = "level_" + levelInitialOffset.ToString(CultureInfo.InvariantCulture);
                        // offset is the number of bytes actually read, so unfilled trailing bytes
                        // are not searched.
                        offsetInFile = FindStringOffset(fileBytes, StrToByteArray(levelHeader), 0, offset, filename);
                    } //do
                    while (offsetInFile == -1 && levelInitialOffset > 0);

                    // Offset past the level header
                    levelOffset = offsetInFile + 8;

                    // Create the destination array
                    byte[] jpegBytes = new byte[fileBytes.Length - levelOffset];

                    // Copy jpg from source array into destination array
                    Array.Copy(fileBytes, levelOffset, jpegBytes, 0, fileBytes.Length - levelOffset);
                    // Everything from the marker to the end of the file is returned, including any
                    // bytes after the JPEG.
                    return jpegBytes;
                } // using
            } // try
            catch (Exception ex)
            {
                log.Error("Accessing preview picture file at '" + filename +"'", ex);
                throw;
            } // catch
        } // GetJPG

        /// <summary>
        /// Gets the quality of a preview file - Minimal, Low, Medium, High, 1:1
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <returns></returns>
        public static string getFileQuality(string filename)
        {
            try
            {
                // Open Lightroom preview file
                using (FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read))
                {
                    // The file is read completely, the same way as in GetJPG.
                    byte[] fileBytes = new byte[fileStream.Length];
                    int bytesLeft = (int)fileStream.Length;
                    int offset = 0;
                    int bytesRead = 0;
                    int offsetInFile = 0;
                    string quality = "";

                    // Read the file contents
                    while (bytesLeft > 0)
                    {
                        bytesRead = fileStream.Read(fileBytes, offset, bytesLeft);
                        if (bytesRead == 0)
                        {
                            break;
                        }
                        offset += bytesRead;
                        bytesLeft -= bytesRead;
                    }

                    // 11 skips "quality = " (10 bytes) plus the opening quote. A file without the
                    // marker has no quality.
                    offsetInFile = FindStringOffset(fileBytes, StrToByteArray("quality = "), 0, offset, filename);
                    if (offsetInFile == -1)
                    {
                        return quality;
                    }
                    offsetInFile += 11;
                    // Bytes are copied up to the closing '"' (34). A missing quote runs past the
                    // end of the array and throws IndexOutOfRangeException.
                    while (fileBytes[offsetInFile] != 34)
                    {
                        // Each byte is cast to a char, so only single-byte characters come through
                        // unchanged.
                        quality = quality + (char)fileBytes[offsetInFile];
                        offsetInFile++;
                    } //while
                    return quality;
                } // using
            } // try
            catch (Exception ex)
            {
                log.Error("Accessing preview picture file at '" + filename + "'", ex);
                throw;
            } // catch
        } // getFileQuality

        // Find a string within an array
        /// <summary>
        /// Finds the offset of a byte pattern within an array
        /// </summary>
        /// <param name="array">The array to search</param>
        /// <param name="pattern">The pattern to find</param>
        /// <param name="startIndex">The index to start at</param>
        /// <param name="count">The number of bytes to search</param>
        /// <param name="filename">The file the array was read from</param>
        /// <returns>The offset of the pattern, or -1 if not found</returns>
        private static int FindStringOffset(byte[] array, byte[] pattern, int startIndex, int count, string filename)
        {
            try
            {
                // Empty input or a zero count returns -1 and never throws.
                if (array == null || array.Length == 0 || pattern == null || pattern.Length == 0 || count == 0)
                {
                    return -1;
                }
                int i = startIndex;
                // A negative count means the search runs to the end of the array, and a positive
                // count is clamped to the array length.
                int stopIndex = (count > 0) ? Math.Min(startIndex + count, array.Length) : array.Length;
                int matched = 0;
                int previouslyMatched = 0;
                while (i < stopIndex)
                {
                    previouslyMatched = matched;
                    matched = (array[i] != pattern[matched]) ? 0 : (matched + 1);
                    if (matched == pattern.Length)
                    {
                        // i is the index of the last matched byte, so the start is i minus the
                        // pattern length plus 1.
                        return i - matched + 1;
                    }
                    // When a partial match fails, the scan steps back so it restarts one byte
                    // after where that partial match began, and overlapping candidates are not
                    // skipped.
                    if (previouslyMatched > 0 && matched == 0)
                    {
                        i -= previouslyMatched;
                        previouslyMatched = 0;
                    }
                    i++;
                }
                return -1;
            } // try
            catch (Exception ex)
            {
                log.Error("Exception whilst finding string offset for a preview file "
                + filename + " startindex = " + startIndex + " count = " + count, ex);
                throw;
            }
        } // FindStringOffset

        // Generate a byte array from a string
        /// <summary>
        /// Converts a string to its UTF-8 bytes
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private static byte[] StrToByteArray(string str)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            return encoding.GetBytes(str);
        }
    }
}
