/*
 * Prints a DataGridView. SetupThePrinting shows a restricted print dialog, copies the chosen
 * printer settings onto MyPrintDocument and creates the grid printer. The caller then prints
 * MyPrintDocument, and each PrintPage event draws the next part of the grid.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;


namespace BRADEDEX
{
	class Printing
	{
		public PrintDocument MyPrintDocument;
		/// <summary>
		/// Null until SetupThePrinting returns true; the PrintPage handler uses it, so printing
		/// must come after that.
		/// </summary>
		DataGridViewPrinter MyDataGridViewPrinter;
		// ---------------------------------------------
		public Printing() {
			MyPrintDocument = new PrintDocument();
			MyPrintDocument.PrintPage += new PrintPageEventHandler (MyPrintDocument_PrintPage);
		}
		// ---------------------------------------------
		public bool SetupThePrinting (DataGridView dgv, string Title) {
			
			PrintDialog MyPrintDialog = new PrintDialog();
			MyPrintDialog.AllowCurrentPage = false;
			MyPrintDialog.AllowPrintToFile = false;
			MyPrintDialog.AllowSelection = false;
			MyPrintDialog.AllowSomePages = false;
			MyPrintDialog.PrintToFile = false;
			MyPrintDialog.ShowHelp = false;
			MyPrintDialog.ShowNetwork = false;

			// A cancelled dialog leaves the document and grid printer unchanged.
			if (MyPrintDialog.ShowDialog() != DialogResult.OK) {
				return false; 
			}

			MyPrintDocument.DocumentName = "DocumentName";
			MyPrintDocument.PrinterSettings = MyPrintDialog.PrinterSettings;
			MyPrintDocument.DefaultPageSettings = MyPrintDialog.PrinterSettings.DefaultPageSettings;
			// Margins are in hundredths of an inch, so 40 means 0.4 inch on each side.
			MyPrintDocument.DefaultPageSettings.Margins = new Margins(40, 40, 40, 40);
			MyDataGridViewPrinter = new DataGridViewPrinter (dgv, MyPrintDocument, false, true, Title,
				 new System.Drawing.Font ("Tahoma", 18, FontStyle.Bold, GraphicsUnit.Point), Color.Black, true);
			return true;
		}
		// ---------------------------------------------
		private void MyPrintDocument_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e) {
			// A true result from DrawDataGridView requests another page; otherwise HasMorePages
			// stays false and printing ends.
			if (MyDataGridViewPrinter.DrawDataGridView (e.Graphics)) {
				e.HasMorePages = true;
			}
		}
		// ---------------------------------------------
	}
}
