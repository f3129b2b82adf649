/*
 * Reads a text file line by line through one shared StreamReader. Open must be called before
 * ReadLine or CheckTestCase. ReadLine closes the file itself once the end is reached, and IsOpen
 * reports whether a reader is currently held. Failures to open or read surface as a generic
 * Exception that does not carry the underlying cause.
 */
using System;
using System.IO;

namespace WebTestUtils.DA
{
    public class FileReader
    {
        private String filePath;
        private static FileReader instance;
        private StreamReader reader;
        

        private FileReader() { }



        public static FileReader Instance
        {
            get
            {
                if (instance == null) instance = new FileReader();
                return instance;
            }
        }
        public bool IsOpen
        {
            get
            {
                if (reader == null) return false;
                else return true;
            }
        }



        public void Open(String FilePath)
        {
            filePath = FilePath;

            try
            {
                reader = new StreamReader(filePath);
            }
            catch
            {
                throw new Exception("Unable to open file!");
            }
        }
        public bool CheckTestCase()
        {
            // Reads the remainder of the stream, so a following ReadLine returns null and closes
            // the file; the file must be opened again to read its lines.
            return reader.ReadToEnd().Contains(Parser.TEST_CASE_START_TAG);
        }
        public void Close()
        {
            if (reader != null)
            {
                reader.Close();
                reader.Dispose();
                // Clearing the field makes IsOpen false and makes ReadLine throw until Open is
                // called again.
                reader = null;
            }
        }
        public  string ReadLine()
        {
            if (reader == null) throw new Exception("File is closed!");
            try
            {
                String line = reader.ReadLine();
                // At end of file the reader is closed before null is returned, so a caller looping
                // until null then sees IsOpen as false.
                if (line == null) Close();
                return line;
            }
            catch
            {
                throw new Exception("File is closed!");
            }
        }

    }
}
