using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Forms;


namespace BRADEDEX
{
	//====================================================================================================================
	//====================================================================================================================
	//===
	//=== DataGridViewPrinter: draws a DataGridView page by page into a PrintDocument
	//===
	//====================================================================================================================
	//====================================================================================================================

	internal class DataGridViewPrinter
	{
		private DataGridView _o_grid;
		private PrintDocument _o_document;
		private bool _b_center;
		private bool _b_title;
		private string _s_title;
		private Font _o_titlefont;
		private Color _o_titlecolor;
		private bool _b_paging;
		private List<DataGridViewColumn> _o_columns = new List<DataGridViewColumn>();
		private int _i_row;
		private int _i_page;
		private bool _b_pointtext;
		// ---------------------------------------------
		public DataGridViewPrinter (DataGridView grid, PrintDocument document, bool centerOnPage, bool withTitle,
			string titleText, Font titleFont, Color titleColor, bool withPaging) {
			_o_grid = grid;
			_o_document = document;
			_b_center = centerOnPage;
			_b_title = withTitle;
			_s_title = titleText;
			_o_titlefont = titleFont;
			_o_titlecolor = titleColor;
			_b_paging = withPaging;
			foreach (DataGridViewColumn c in grid.Columns)
				if (c.Visible)
					_o_columns.Add (c);
			_o_columns.Sort ((a, b) => a.DisplayIndex.CompareTo (b.DisplayIndex));
		}
		// ---------------------------------------------
		/// <summary>
		/// Draws the next page; returns true while rows remain for another page.
		/// </summary>
		public bool DrawDataGridView (Graphics g) {
			PageSettings ps = _o_document.DefaultPageSettings;
			float left = ps.Margins.Left;
			float top = ps.Margins.Top;
			// the paper size, not Bounds: Mono's Bounds already leaves out the margins
			float width = (ps.Landscape ? ps.PaperSize.Height : ps.PaperSize.Width) - ps.Margins.Left - ps.Margins.Right;
			float bottom = (ps.Landscape ? ps.PaperSize.Width : ps.PaperSize.Height) - ps.Margins.Bottom;
			Font font = _o_grid.Font;
			float rowheight = font.GetHeight (g) + 6;
			_i_page++;
			// Mono's printer graphics, unlike its preview, draws text in points, not in the page unit
			_b_pointtext = Type.GetType ("Mono.Runtime") != null && !_o_document.PrintController.IsPreview;

			// column widths from the grid, scaled down when the table is wider than the page
			float total = 0;
			foreach (DataGridViewColumn c in _o_columns)
				total += c.Width;
			float scale = total > width ? width / total : 1;
			float[] widths = new float[_o_columns.Count];
			for (int i = 0; i < widths.Length; i++)
				widths[i] = _o_columns[i].Width * scale;
			if (_b_center)
				left += (width - total * scale) / 2;

			StringFormat sf = new StringFormat (StringFormatFlags.NoWrap);
			sf.LineAlignment = StringAlignment.Center;
			sf.Trimming = StringTrimming.EllipsisCharacter;

			float y = top;
			if (_b_title) {
				float h = _o_titlefont.GetHeight (g);
				using (Brush b = new SolidBrush (_o_titlecolor))
					DrawText (g, _s_title, _o_titlefont, b, new RectangleF (ps.Margins.Left, y, width, h), sf);
				y += h + 10;
			}
			if (_b_paging) {
				float h = font.GetHeight (g);
				using (StringFormat center = new StringFormat (sf) { Alignment = StringAlignment.Center })
					DrawText (g, "Page " + _i_page, font, Brushes.Black, new RectangleF (ps.Margins.Left, bottom - h, width, h), center);
				bottom -= h + 10;
			}

			// header
			float x = left;
			using (Font hf = new Font (font, FontStyle.Bold)) {
				for (int i = 0; i < widths.Length; i++) {
					RectangleF r = new RectangleF (x, y, widths[i], rowheight);
					g.FillRectangle (Brushes.LightGray, r);
					g.DrawRectangle (Pens.Black, r.X, r.Y, r.Width, r.Height);
					DrawText (g, _o_columns[i].HeaderText, hf, Brushes.Black, RectangleF.Inflate (r, -3, 0), sf);
					x += widths[i];
				}
			}
			y += rowheight;

			// rows, as many as fit; at least one per page
			int drawn = 0;
			while (_i_row < _o_grid.Rows.Count) {
				DataGridViewRow row = _o_grid.Rows[_i_row];
				if (row.IsNewRow) {
					_i_row++;
					continue;
				}
				if (drawn > 0 && y + rowheight > bottom)
					break;
				x = left;
				for (int i = 0; i < widths.Length; i++) {
					RectangleF r = new RectangleF (x, y, widths[i], rowheight);
					g.DrawRectangle (Pens.Black, r.X, r.Y, r.Width, r.Height);
					DrawText (g, Convert.ToString (row.Cells[_o_columns[i].Index].FormattedValue), font, Brushes.Black, RectangleF.Inflate (r, -3, 0), sf);
					x += widths[i];
				}
				y += rowheight;
				drawn++;
				_i_row++;
			}

			for (int i = _i_row; i < _o_grid.Rows.Count; i++)
				if (!_o_grid.Rows[i].IsNewRow)
					return true;
			// finished: start again from the top if the document is printed once more
			_i_row = 0;
			_i_page = 0;
			return false;
		}
		// ---------------------------------------------
		/// <summary>
		/// Draws text at the origin of a moved transform, scaled from points to the page unit (1/100
		/// inch) where the graphics draws text in points.
		/// </summary>
		private void DrawText (Graphics g, string text, Font font, Brush brush, RectangleF r, StringFormat sf) {
			float k = _b_pointtext ? 0.72f : 1;
			GraphicsState state = g.Save ();
			g.TranslateTransform (r.X, r.Y);
			g.ScaleTransform (k, k);
			g.DrawString (text, font, brush, new RectangleF (0, 0, r.Width / k, r.Height / k), sf);
			g.Restore (state);
		}
		// ---------------------------------------------
	}
}
