/*
 * Edits a file by streaming it line by line through the Parser and keeping each result in side
 * files. The constructor copies the source to a temp file. Each public operation reads the temp
 * file, writes every output line to a working file, and on success CloseFiles copies the working
 * file back over the temp file. Operations therefore build on one another in call order, and the
 * source is replaced only when Close runs with rewrite set. Once the failed flag is set,
 * CloseFiles discards the working file instead of copying it.
 */
using System;
using System.Linq;
using WebTestUtils.DA;
using System.Windows.Forms;

namespace WebTestUtils
{
    public class Utils
    {
        /// <summary>
        /// These three are fetched from each class's static Instance on every use rather than
        /// stored in a field.
        /// </summary>
        private FileReader Reader { get { return FileReader.Instance; } }
        private FileWriter Writer { get { return FileWriter.Instance; } }
        private Parser Parser { get { return Parser.Instance; } }

        private string sourcePath = "";
        private string tempPath = "";
        private string workingPath = "";
        private bool rewrite;
        private bool failed;

        public Utils(string FilePath, bool Rewrite)
        {
            sourcePath = FilePath;
            // For example, tests\a.webtest gives tests\a.webtest.wtu here and
            // tests\t_a.webtest.wtu for the working path on the next line.
            tempPath = FilePath + ".wtu";
            workingPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(tempPath), "t_" + System.IO.Path.GetFileName(tempPath));
            rewrite = Rewrite;

            try
            {
                // Overwrite is true so a leftover temp file is replaced. The attributes are reset
                // so a read-only flag copied from the source does not block later overwrites of
                // the temp file.
                System.IO.File.Copy(sourcePath, tempPath, true);
                System.IO.File.SetAttributes(this.tempPath, System.IO.FileAttributes.Normal);
            }
            catch
            {
                // Any copy or attribute error surfaces as this generic exception, without the
                // original one as its inner exception.
                throw new Exception("Copying source file -> temp file failed!");
            }
        }

        public void ChangeThinkTimes(int ThinkTime)
        {
            // The temp file is read and the working file is written, so this pass sees the result
            // of every earlier pass.
            OpenFiles();

            try
            {
                string currentLine;

                while ((currentLine = Reader.ReadLine()) != null)
                {
                    // Every input line yields exactly one written line, whatever the parser
                    // returns for it.
                    Writer.WriteLine(Parser.ChangeThinkTime(currentLine, ThinkTime));
                }
            }
            catch
            {
                Console.WriteLine("Change think time error");
                // Setting failed before the finally block makes CloseFiles drop the working file,
                // so the temp file stays as it was before this call; the rethrow passes the
                // original exception to the caller.
                failed = true;
                throw;
            }
            finally
            {
                CloseFiles();
            }
        }

        public void ChangeTimeout(int Timeout)
        {
            OpenFiles();

            try
            {
                string currentLine;

                while ((currentLine = Reader.ReadLine()) != null)
                {
                    // Same single-pass, line-for-line scheme as ChangeThinkTimes, with the timeout
                    // passed to the parser instead.
                    Writer.WriteLine(Parser.ChangeTimeout(currentLine, Timeout));
                }
            }
            catch
            {
                Console.WriteLine("Change timeout error");
                failed = true;
                throw;
            }
            finally
            {
                CloseFiles();
            }
        }

        public void RegisterRequestPlugin()
        {
            OpenFiles();

            try
            {
                string currentLine;

                while ((currentLine = Reader.ReadLine()) != null)
                {
                    // Each line is handed to the parser alone, so any change it makes must fit
                    // within that one line.
                    Writer.WriteLine(Parser.RegisterRequestPlugin(currentLine));
                }
            }
            catch
            {
                Console.WriteLine("Register request plugin error");
                failed = true;
                throw;
            }
            finally
            {
                CloseFiles();
            }
        }

        public void RegisterTestPlugin()
        {
            OpenFiles();

            try
            {
                string currentLine;

                while ((currentLine = Reader.ReadLine()) != null)
                {
                    Writer.WriteLine(Parser.RegisterTestPlugin(currentLine));
                }
            }
            catch
            {
                Console.WriteLine("Register test plugin error");
                failed = true;
                throw;
            }
            finally
            {
                CloseFiles();
            }
        }

        /// <summary>
        /// Gathers each whole Request element into one string so the parser can insert into it, and
        /// copies every other line through unchanged.
        /// </summary>
        public void AddErrorExtractor()
        {
            OpenFiles();

            try
            {
                string currentLine;
                string currentRequest = "";

                while ((currentLine = Reader.ReadLine()) != null)
                {
                    // The trailing space makes an opening tag such as <RequestPlugin not match.
                    if (currentLine.Contains("<Request "))
                    {
                        currentRequest = currentLine + "\n";
                        // For example, <Request Url="x" /> becomes <Request Url="x"> followed by
                        // an indented </Request> line, which gives the parser a body to insert
                        // into.
                        if (currentLine.TrimEnd().EndsWith("/>")) currentRequest = currentLine.Remove(currentLine.LastIndexOf("/>")).TrimEnd() + ">\n    </Request>\n"; // a request without children closes itself

                        // The loop ends once the collected text holds a closing tag, so an
                        // expanded self-closing request reads no further lines. It also ends at
                        // end of file.
                        while (currentRequest.Contains("</Request>") == false && (currentLine = Reader.ReadLine()) != null)
                        {
                            currentRequest = currentRequest + currentLine + "\n";
                            if (currentLine.Contains("</Request>"))
                            {
                                break;
                            }
                        }
                        // The parser's result replaces the whole collected block and is written
                        // with one WriteLine, so it carries its own inner line breaks.
                        currentLine = Parser.InsertErrorExtractor(currentRequest);
                        currentRequest = "";
                    }

                    Writer.WriteLine(currentLine);
                }
            }
            catch
            {
                Console.WriteLine("Add error extractor error");
                failed = true;
                throw;
            }
            finally
            {
                CloseFiles();
            }
        }

        /// <summary>
        /// Collects Request elements exactly as AddErrorExtractor does and hands each one to the
        /// title validator insertion instead.
        /// </summary>
        public void AddTitleValidator()
        {
            OpenFiles();

            try
            {
                string currentLine;
                string currentRequest = "";

                while ((currentLine = Reader.ReadLine()) != null)
                {
                    if (currentLine.Contains("<Request "))
                    {
                        currentRequest = currentLine + "\n";
                        if (currentLine.TrimEnd().EndsWith("/>")) currentRequest = currentLine.Remove(currentLine.LastIndexOf("/>")).TrimEnd() + ">\n    </Request>\n"; // a request without children closes itself
                        
                        while (currentRequest.Contains("</Request>") == false && (currentLine = Reader.ReadLine()) != null)
                        {
                            currentRequest = currentRequest + currentLine + "\n";
                            if (currentLine.Contains("</Request>"))
                            {
                                break;
                            }
                        }
                        currentLine = Parser.InsertTitleValidator(currentRequest);
                        currentRequest = "";
                    }

                    Writer.WriteLine(currentLine);
                }
            }
            catch
            {
                Console.WriteLine("Add title validator error");
                failed = true;
                throw;
            }
            finally
            {
                CloseFiles();
            }            
        }

        public void ChangeURLCounter(bool ChangeTestID, int TestID)
        {
            OpenFiles();

            try
            {
                string currentLine;
                // Counts only lines whose rewritten form contains ".aspx/T". The first such line
                // is given 0 and the next one 1.
                int urlCounter = 0;
                string currentRequest;

                while ((currentLine = Reader.ReadLine()) != null)
                {
                    currentRequest = Parser.ChangeURLCounter(currentLine, urlCounter, ChangeTestID, TestID);
                    // When the parser's output lacks ".aspx/T", the original line is written, not
                    // the parser's output, and the counter stays the same.
                    if (currentRequest.Contains(".aspx/T") == false)
                    {
                        Writer.WriteLine(currentLine);
                    }
                    else
                    {
                        Writer.WriteLine(currentRequest);
                        urlCounter++;
                    }
                }
            }
            catch
            {
                Console.WriteLine("Change URL Counter error");
                failed = true;
                throw;
            }
            finally
            {
                CloseFiles();
            }
        }

        public void CleanUpFile()
        {
            OpenFiles();

            try
            {
                string currentLine;
                
                while ((currentLine = Reader.ReadLine()) != null)
                {
                    // A line holding only spaces or tabs trims to "" and is dropped along with
                    // truly empty lines.
                    if (String.IsNullOrEmpty(currentLine.Trim()) == false)
                    {
                        Writer.WriteLine(currentLine);
                    }
                }
            }
            catch
            {
                Console.WriteLine("CleanUp error!");
                failed = true;
                throw;
            }
            finally
            {
                this.CloseFiles();
            }
        }

        private void CloseFiles()
        {
            // Both files are closed before any copy so that the working file is fully written and
            // no longer held open.
            Writer.Close();
            Reader.Close();

            // a failed operation leaves the temp file as it was
            if (this.failed)
            {
                // The working file is deleted and the temp file is left untouched, which undoes
                // the current pass.
                System.IO.File.Delete(this.workingPath);
                return;
            }
            
            try
            {
                // The temp file is replaced by the finished pass, and the working file is removed
                // so the next OpenFiles starts with a new one.
                System.IO.File.Copy(this.workingPath, this.tempPath, true);
                System.IO.File.Delete(this.workingPath);
            }
            catch
            {
                throw new Exception("Copying & deleting working file -> temp file failed!");
            }
        }

        private void OpenFiles()
        {
            Reader.Open(this.tempPath);
            Writer.Open(this.workingPath);
        }

        private void RewriteSource()
        {
            try
            {
                // The source is overwritten only here, from the temp file holding the result of
                // every successful pass.
                System.IO.File.Copy(this.tempPath, this.sourcePath, true);
            }
            catch 
            {
                throw new Exception("Rewriting source file failed (temp file was not deleted)!");
            }


            try
            {
                // The temp file is deleted only after the source copy succeeded, so a failed copy
                // leaves the edited content in the temp file.
                System.IO.File.Delete(this.tempPath);
            }
            catch 
            {
                throw new Exception("Deleting temp file failed!");
            }
        }

        public void Close()
        {
            // Without rewrite, the source stays unchanged and the temp file remains on disk with
            // the edited content.
            if (this.rewrite)
            {
                this.RewriteSource();
            }
        }
    }
}
