/*
 * Writes text lines to one file through a shared StreamWriter. Open creates the file or overwrites
 * an existing one, WriteLine adds a line, and Close flushes and releases the file. IsOpen is false
 * before Open and after Close. Failures are wrapped in a generic Exception that keeps the original
 * as its inner exception.
 */
using System;
using System.IO;

namespace WebTestUtils.DA
{
    public class FileWriter
    {
        private String filePath;
        private static FileWriter instance;
        private StreamWriter writer;


        private FileWriter() { }



        public static FileWriter Instance
        {
            get
            {
                if (instance == null) instance = new FileWriter();
                return instance;
            }
        }
        public bool IsOpen
        {
            get
            {
                if (writer == null) return false;
                else return true;
            }
        }



        public void Open(String FilePath)
        {
            filePath = FilePath;
            try
            {
              writer = new StreamWriter(filePath);
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to open file!", ex);
            }
        }
        public void Close()
        {
            if (writer != null)
            {
                writer.Close();
                writer.Dispose();
                // Clearing the field makes IsOpen false and makes WriteLine throw until Open is
                // called again.
                writer = null;
            }
        }
        public void WriteLine(String Line)
        {
            // Writing after Close gives the same message as a failed write, but without an inner
            // exception.
            if (writer == null) throw new Exception("File is closed!");
            try
            {
                writer.WriteLine(Line);
            }
            catch (Exception ex)
            {
                throw new Exception("File is closed!", ex);
            }
        }
    }
}
