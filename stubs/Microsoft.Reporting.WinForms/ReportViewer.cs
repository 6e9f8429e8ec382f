// Stand-in for the report viewer control of Microsoft.Reporting.WinForms (not served by any
// registry here), written from 026's PrintViewModel and print dialog. It is not a report engine:
// the control shows its LocalReport's plain listing as one page, and printing prints that listing.
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Microsoft.Reporting.WinForms
{
    public enum DisplayMode
    {
        Normal,
        PrintLayout,
    }

    public enum ZoomMode
    {
        Percent,
        FullPage,
        PageWidth,
    }

    public delegate void RenderingCompleteEventHandler(object sender, RenderingCompleteEventArgs e);

    public class RenderingCompleteEventArgs : EventArgs
    {
    }

    /// <summary>What the viewer can do with what it shows.</summary>
    public class ReportViewerStatus
    {
        internal ReportViewerStatus(bool hasReport)
        {
            CanChangeZoom = CanNavigatePages = CanPrint = CanExport = hasReport;
        }

        public bool CanChangeZoom { get; }

        public bool CanNavigatePages { get; }

        public bool CanPrint { get; }

        public bool CanExport { get; }
    }

    public class ReportViewer : Control
    {
        private readonly RichTextBox m_page = new RichTextBox { ReadOnly = true, Dock = DockStyle.Fill };
        private int m_totalPages;

        public ReportViewer()
        {
            Controls.Add(m_page);
            CurrentStatus = new ReportViewerStatus(false);
        }

        public event EventHandler<EventArgs> StatusChanged;

        public event RenderingCompleteEventHandler RenderingComplete;

        public LocalReport LocalReport { get; private set; } = new LocalReport();

        public ZoomMode ZoomMode { get; set; } = ZoomMode.Percent;

        public int ZoomPercent { get; set; } = 100;

        public int CurrentPage { get; set; }

        public ReportViewerStatus CurrentStatus { get; private set; }

        /// <summary>The listing has one layout, whatever the mode.</summary>
        public void SetDisplayMode(DisplayMode mode)
        {
        }

        public int GetTotalPages() => m_totalPages;

        /// <summary>Drops the report and what it showed; a new, empty LocalReport takes its place.</summary>
        public void Reset()
        {
            LocalReport = new LocalReport();
            m_page.Text = string.Empty;
            SetPages(0);
        }

        /// <summary>Shows the listing as the one page; a report that cannot be listed shows why.</summary>
        public void RefreshReport()
        {
            try
            {
                m_page.Text = LocalReport.CreateListing("preview");
                SetPages(1);
            }
            catch (InvalidOperationException ex)
            {
                m_page.Text = ex.Message;
                SetPages(0);
            }

            RenderingComplete?.Invoke(this, new RenderingCompleteEventArgs());
        }

        /// <summary>Prints the page shown on the printer the user picks.</summary>
        public DialogResult PrintDialog()
        {
            using (var document = new PrintDocument { DocumentName = LocalReport.DisplayName })
            using (var dialog = new PrintDialog { Document = document })
            {
                document.PrintPage += (s, e) => e.Graphics.DrawString(m_page.Text, m_page.Font, Brushes.Black, e.MarginBounds);
                var result = dialog.ShowDialog(this);
                if (result == DialogResult.OK)
                {
                    document.Print();
                }

                return result;
            }
        }

        private void SetPages(int count)
        {
            m_totalPages = count;
            CurrentPage = count;
            CurrentStatus = new ReportViewerStatus(count != 0);
            StatusChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
