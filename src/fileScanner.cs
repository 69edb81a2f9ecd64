using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Reflection;
using log4net;

namespace LRDisplay
{
    /// <summary>
    /// Reads a whole sidecar file into memory and then searches and reads it by byte position.
    /// </summary>
    class fileScanner
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The buffer is static, so creating a second scanner replaces the bytes the first one
        /// reads.
        /// </summary>
        private static byte[] CacheFileBuffer;
        private int bufferSize, bufferPosition;
        private string fileBeingScanned;

        // instatiate a fileScanner which reads in an entire XMP serial file and then allows it to be 
        // quickly navigated
        public fileScanner(string filename)
        {
            try
            {
                fileBeingScanned = filename;
                using (FileStream tempStream = new FileStream(filename, FileMode.Open, FileAccess.Read))
                {
                    CacheFileBuffer = new Byte[tempStream.Length];
                    bufferSize = (int)tempStream.Length;
                    bufferPosition = 0;
                    // Read may return fewer bytes than asked, so it loops until the whole length
                    // is in or the stream ends.
                    while (bufferSize > 0)
                    {
                        int bytesRead = tempStream.Read(CacheFileBuffer, bufferPosition, bufferSize);
                        if (bytesRead == 0) { break; }
                        bufferPosition = bufferPosition + bytesRead;
                        bufferSize = bufferSize - bytesRead;
                    }
                }
            }
            catch (Exception eFileProblem)
            {
                log.Warn("Unable to open file '" + filename + "' in fileScanner due to error '" + eFileProblem.Message + "'");
                throw;
            }

            // Position is reset so searches start at the first byte, and bufferSize becomes the
            // full length.
            bufferPosition = 0;
            bufferSize = CacheFileBuffer.Length;
        }

        // Set the bufferPosition to the start of the next occurrence of a string or return 'false' if there are none
        public bool findNextString(string searchString)
        {
            try
            {
                // bufferSize is passed as the count, but stopIndex is capped at the buffer length,
                // so the search runs from bufferPosition to the end.
                int offsetStart = FindStringOffset(StrToByteArray(searchString), bufferPosition, bufferSize);

                if (offsetStart == -1)
                {
                    return false;
                }

                bufferPosition = offsetStart;
                return true;
            }
            catch (Exception eGeneral)
            {
                log.Error("Exception whilst trying to find string '" + searchString + "' in serial file " + fileBeingScanned, eGeneral);
                throw;
            }

        }

        // Move the current 'bufferPosition' on by 'bytesForward' to aid in setting the bufferPostion for a subsequent search
        public bool movePositionForward(int bytesForward)
        {
            try
            {
                // Moving to exactly bufferSize is allowed; the position then sits just past the
                // last byte.
                if ((bufferPosition + bytesForward) <= bufferSize)
                {
                    bufferPosition = bufferPosition + bytesForward;
                    return true;
                }

                return false;
            }

            catch (Exception eGeneral)
            {
                log.Error("Exception while moving " + bytesForward + " bytes forward in serial file " + fileBeingScanned, eGeneral);
                throw;
            }
        }

        // read a 'delimited string' beloginning with the character at the current bufferPosition
        public string readDelimited()
        {
            try
            {
                StringBuilder delimitedString = new StringBuilder();
                // The byte at the current position is taken as the delimiter, e.g. a quote, and
                // reading stops at its next occurrence.
                byte delimiter = CacheFileBuffer[bufferPosition];
                bufferPosition += 1;
                while ((bufferPosition < bufferSize) && (CacheFileBuffer[bufferPosition] != delimiter))
                {
                    // Each byte becomes one char, so multi-byte UTF-8 text comes out garbled.
                    delimitedString.Append((char)CacheFileBuffer[bufferPosition]);
                    bufferPosition += 1;
                }

                // Null means the closing delimiter never appeared; otherwise the position is left
                // on the closing delimiter.
                if (bufferPosition >= bufferSize)
                {
                    return null;
                }
                return (delimitedString.ToString());
            }
            catch (Exception eGeneral)
            {
                log.Error("Exception whilst performing a readDelimited of file " + fileBeingScanned, eGeneral);
                throw;
            }

        }

        // Strings and byte arrays
        private static int FindStringOffset(byte[] pattern, int startIndex, int count)
        {
            try
            {

                if (CacheFileBuffer == null || CacheFileBuffer.Length == 0 || pattern == null || pattern.Length == 0 || count == 0)
                {
                    return -1;
                }

                int stopIndex = count > 0 ? Math.Min(startIndex + count, CacheFileBuffer.Length) : CacheFileBuffer.Length;

                // patternPosition is the position within the pattern being searched for
                int patternPosition = 0;

                // how far through the pattern the previous byte had matched
                int resultsStart = 0;

                for (int ptr = startIndex; ptr < stopIndex; ptr++)
                {

                    // point to 'last' match result before it is reset
                    resultsStart = patternPosition;

                    // A naive matcher: on mismatch after a partial match, ptr is moved back so
                    // scanning restarts one byte after where the partial match began.
                    if (CacheFileBuffer[ptr] == pattern[patternPosition])
                    {
                        patternPosition++;
                    }
                    else
                    {
                        patternPosition = 0;
                    }

                    // jump back by the amoutnt of progress we had made though searching for patterm, unless we are at the first cache variable
                    if (resultsStart > 0)
                    {
                        if (patternPosition == 0)
                        {
                            ptr = ptr - resultsStart;
                            resultsStart = 0;
                        }
                    }

                    // We have found an occurrence of the pattern in the cached file.
                    // patternPosition is now pattern.Length, which tells us where the pattern ends
                    // all we need to return is the start of the pattern in the original stream
                    if ((patternPosition == pattern.Length))
                    {
                        // returns the character position of the start of the pattern the call is looking for - which is what 
                        // needs to be made 'bufferPosition' so that subsequent requests start where you expect them to

                        return (ptr - patternPosition) + 1;
                    }
                }
                return -1;
            }
            catch (Exception eGeneral)
            {
                log.Error("Exception whilst finding the offset of pattern " + pattern + " startIndex = " + startIndex + " count = " + count, eGeneral);
                throw;
            }

        }

        // convert a string to a byte array as required by the findStringOffset routine
        private static byte[] StrToByteArray(string str)
        {
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            return encoding.GetBytes(str);
        }

    }
}
