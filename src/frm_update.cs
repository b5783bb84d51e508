/*
 * Runs an SQL script against an ODBC connection from a small window, one batch at a time. The
 * script is cut at lines holding only GO, and each non-blank piece runs in order on one open
 * connection. Every step and any error go through Log, which writes to the on-screen box and, if
 * enabled, to a file.
 */
using System;
using System.Data.Odbc;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace JalvaDex
{
    public class frm_update : Form
    {
        private TextBox txt_file = new TextBox();
        private TextBox txt_cs = new TextBox();
        private Button btn_update = new Button();
        private TextBox txt_log = new TextBox();
        private bool logFileGenerating;

        public frm_update(string fileName, bool logFileGenerating, bool startUpdate, string cs)
        {
            this.logFileGenerating = logFileGenerating;
            Text = "JalvaDex - aktualizacja";
            ClientSize = new System.Drawing.Size(500, 300);
            txt_file.SetBounds(10, 10, 480, 20);
            txt_file.Text = fileName;
            txt_cs.SetBounds(10, 40, 480, 20);
            txt_cs.Text = cs;
            btn_update.SetBounds(10, 70, 100, 25);
            btn_update.Text = "Aktualizuj";
            btn_update.Click += delegate { RunUpdate(); };
            txt_log.SetBounds(10, 105, 480, 185);
            txt_log.Multiline = true;
            txt_log.ReadOnly = true;
            txt_log.ScrollBars = ScrollBars.Vertical;
            Controls.AddRange(new Control[] { txt_file, txt_cs, btn_update, txt_log });
            if (startUpdate)
            {
                // With startUpdate set, the script runs when the form first loads, without a
                // button click.
                Load += delegate { RunUpdate(); };
            }
        }

        private void RunUpdate()
        {
            try
            {
                // Multiline makes ^ and $ match at each line, so "a\r\n go \r\nb" splits into
                // "a\r\n" and "\nb"; the trailing \s* also takes the \r before $.
                string[] batches = Regex.Split(File.ReadAllText(txt_file.Text), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
                using (OdbcConnection connection = new OdbcConnection(txt_cs.Text))
                {
                    connection.Open();
                    int number = 0;
                    foreach (string batch in batches)
                    {
                        // Blank pieces, such as the text after a final GO, are skipped and not
                        // counted, so number counts only executed batches.
                        if (batch.Trim() != "")
                        {
                            using (OdbcCommand command = new OdbcCommand(batch, connection))
                            {
                                // No transaction is used, so a failure here leaves earlier batches
                                // applied and skips the remaining batches and the completion line.
                                command.ExecuteNonQuery();
                            }
                            Log("Wykonano partię " + ++number);
                        }
                    }
                }
                Log("Aktualizacja zakończona");
            }
            catch (Exception ex)
            {
                Log("Błąd: " + ex.Message);
            }
        }

        private void Log(string line)
        {
            txt_log.AppendText(line + Environment.NewLine);
            if (logFileGenerating)
            {
                // The relative path puts update.log in the current working directory, with each
                // line prefixed by the local time.
                File.AppendAllText("update.log", DateTime.Now + " " + line + Environment.NewLine);
            }
        }
    }
}
