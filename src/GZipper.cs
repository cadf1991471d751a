/*
 * Converts between gzip files and plain text on disk. decompress inflates a gzip file, decodes the
 * bytes as UTF-8 and writes the text to a new temp file whose path it returns, leaving that file
 * for the caller to remove. compressFile reads text, encodes it as UTF-8 and writes it through a
 * GZipStream to an output file.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace catNap
{
    public static class GZipper
    {

        public static string decompress(string gzipFile)
        {
            string tmpFile = Path.GetTempFileName();
            FileStream fs = new FileStream(tmpFile, FileMode.Open, FileAccess.Write);
            StreamWriter sw = new StreamWriter(fs);

            FileStream gzFile = new FileStream(gzipFile, FileMode.Open);
            GZipStream gzStream = new GZipStream(gzFile, CompressionMode.Decompress);

            int count = 0;
            byte[] buffer = new byte[4096];
            char[] chars;
            // One Decoder serves every read, so a UTF-8 character split across two 4096-byte
            // chunks is held over and decoded whole on the next pass.
            Decoder decoder = Encoding.UTF8.GetDecoder();
            do
            {
                // The loop ends after a read returns 0; that last pass decodes and writes nothing.
                count = gzStream.Read(buffer, 0, buffer.Length);
                chars = new char[Encoding.UTF8.GetMaxCharCount(count)];
                int charCount = decoder.GetChars(buffer, 0, count, chars, 0);
                sw.Write(chars, 0, charCount);
            } while (count > 0);

            gzStream.Close();
            gzFile.Close();

            // Closing the writer flushes its buffered text before the path is returned.
            sw.Close();
            fs.Close();

            return (tmpFile);
        }

        public static void compressFile(string inFilename, string outFilename = "")
        {
            // For example, "log.txt" becomes "log.txt.gz".
            if (String.IsNullOrEmpty(outFilename))
                outFilename = inFilename + ".gz";

            FileStream sourceFile = null;
            StreamReader streamIn = null;
            FileStream destFile = null;
            GZipStream streamOut = null;

            try
            {
                sourceFile = new FileStream(inFilename, FileMode.Open);
                streamIn = new StreamReader(sourceFile);
                destFile = new FileStream(outFilename, FileMode.Create, FileAccess.Write);
                streamOut = new GZipStream(destFile, CompressionMode.Compress);

                char[] buffer = new char[4096];
                Encoder encoder = Encoding.UTF8.GetEncoder();

                while (!streamIn.EndOfStream)
                {
                    int readCount = streamIn.Read(buffer, 0, buffer.Length);
                    byte[] bytes = new byte[Encoding.UTF8.GetMaxByteCount(readCount)];
                    // flush is false, so a surrogate pair split between reads is carried over to
                    // the next call.
                    int byteCount = encoder.GetBytes(buffer, 0, readCount, bytes, 0, false);
                    streamOut.Write(bytes, 0, byteCount);
                }

            }
            catch (Exception e)
            {
                throw (e);
            }
            finally
            {
                // The GZipStream is closed before destFile so the gzip trailer is written while
                // the file is still open.
                if (null != streamOut) streamOut.Close();
                if (null != destFile) destFile.Close();
                if (null != streamIn) streamIn.Close();
                if (null != sourceFile) sourceFile.Close();
            }
        }
    }
}
