/*
 * Reads and writes the one file at Global.HexFilePath. ReadData returns its lines as strings when
 * FileType is 0, or the whole file as one byte array otherwise; WriteData replaces its contents
 * with one comma-separated line per hashtable key.
 */
using System;
using System.IO;
using System.Collections;

namespace ARMS
{
    public class SynchronizeFile
    {
        public ArrayList ReadData(int FileType)
        {
            ArrayList txRxData = new ArrayList();
            string location = Global.HexFilePath;

            // A missing file gives an empty list, not an exception.
            if (File.Exists(location))
            {
                if (FileType == 0)//for hex file
                {
                    // Read the file
                    using (StreamReader reader = new StreamReader(location))
                    {
                        string line = string.Empty;
                        while ((line = reader.ReadLine()) != null)
                        {
                            txRxData.Add(line);
                        }
                    }
                }
                else
                {
                    // Any nonzero FileType lands here, so the list holds a single byte[] element.
                    txRxData.Add(File.ReadAllBytes(location));
                }
            }

            return txRxData;

        }

        public void WriteData(Hashtable tagData, string userName, string site)
        {
            // Any failure, including I/O errors, is swallowed, so the caller gets no signal that
            // nothing was written.
            try
            {
                string location = Global.HexFilePath;
                string lineDataField = "";

                if (!File.Exists(location))
                {
                    File.CreateText(location).Close();
                }
                // Open the file
                using (StreamWriter writer = new StreamWriter(location))
                {
                    // Add this value to the file.
                    foreach (DictionaryEntry de in tagData)
                    {
                        // The line is the day-month-year date, site, key and user; entry values
                        // are ignored and Hashtable order is unspecified.
                        lineDataField = System.DateTime.Now.ToString("dd-MMM-yyyy") + "," + site + "," + de.Key.ToString() + "," + userName;
                        writer.WriteLine(lineDataField);

                    }
                }
            }
            catch (Exception)
            {
            }
        }

    }
}
