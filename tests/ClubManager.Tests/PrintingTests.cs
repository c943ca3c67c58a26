/*
 * Drives Printing through its print dialog, using a timer that presses OK or Cancel. It prints an
 * 80-row grid to a preview controller and samples pixels to check where ink falls on the first
 * page.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using BRADEDEX;
using Xunit;

public class PrintingTests
{
    static DataGridView Grid(int rows)
    {
        var grid = new DataGridView();
        grid.Columns.Add("number", "Number");
        grid.Columns.Add("name", "Name");
        grid.Columns.Add("time", "Clocking");
        for (int i = 0; i < rows; i++)
            grid.Rows.Add("SK-" + i, "Fancier " + i, "12:30:" + i % 60);
        return grid;
    }

    // Answers the modal print dialog once it is open: OK or Cancel.
    static bool Setup(Printing printing, DataGridView grid, bool accept)
    {
        var timer = new Timer { Interval = 200 };
        timer.Tick += (s, e) =>
        {
            // The forms timer ticks through the dialog's modal message loop, so it waits until a
            // form is open before clicking.
            if (Application.OpenForms.Count == 0)
                return;
            timer.Stop();
            Form dialog = Application.OpenForms[0];
            (accept ? dialog.AcceptButton : dialog.CancelButton).PerformClick();
        };
        timer.Start();
        return printing.SetupThePrinting(grid, "Race B");
    }

    // True when a pixel in the rectangle is darker than light grey.
    static bool Inked(Bitmap page, int x0, int y0, int x1, int y1)
    {
        for (int x = x0; x < x1; x++)
            for (int y = y0; y < y1; y++)
                if (page.GetPixel(x, y).GetBrightness() < 0.5)
                    return true;
        return false;
    }

    [Fact]
    public void PrintsTheGridPageByPage()
    {
        var printing = new Printing();
        Assert.True(Setup(printing, Grid(80), true));
        var preview = new PreviewPrintController();
        printing.MyPrintDocument.PrintController = preview;
        printing.MyPrintDocument.Print();
        PreviewPageInfo[] pages = preview.GetPreviewPageInfo();
        // 80 rows fill the first page and spill onto a second.
        Assert.Equal(2, pages.Length);

        var first = new Bitmap(pages[0].Image);
        int bottom = first.Height - 40;
        Assert.True(Inked(first, 40, 40, 300, 75), "title");
        Assert.True(Inked(first, 40, 80, 340, 120), "header and first rows");
        Assert.True(Inked(first, 40, bottom - 150, 340, bottom - 40), "rows down to the foot");
        Assert.False(Inked(first, 345, 80, first.Width, bottom - 40), "nothing right of the table");
        // The page number sits in the band just above the bottom margin.
        Assert.True(Inked(first, 40, bottom - 30, first.Width - 40, bottom), "page number");
        Assert.False(Inked(first, 0, bottom, first.Width, first.Height), "nothing below the margin");
    }

    [Fact]
    public void CancelInTheDialogPreparesNothing()
    {
        // Cancel makes SetupThePrinting report false.
        Assert.False(Setup(new Printing(), Grid(1), false));
    }
}
