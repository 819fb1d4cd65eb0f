// Stand-in for the zenveDor part viewer, an OpenGL control that can't be had here. While
// RenderEnabled it draws a plan of the machine's first two axes: their limits, the compiled part's
// extent at the part location, and the tool's current position.
using System.Drawing;
using System.Windows.Forms;
using zenveDor;

namespace zenveDorControlPanel
{
  public class zenveDorFutureViewer : Control
  {
    Machine machine;
    bool renderEnabled;

    public zenveDorFutureViewer()
    {
      BackColor = Color.White;
    }

    public bool RenderEnabled
    {
      get { return renderEnabled; }
      set { renderEnabled = value; Invalidate (); }
    }

    public void machineStatusChanged (Machine setMachine)
    {
      machine = setMachine;
      if (renderEnabled)
        Invalidate ();
    }

    protected override void OnPaint (PaintEventArgs e)
    {
      base.OnPaint (e);
      if (!renderEnabled || machine == null || machine.Axes.Length < 2)
        return;
      AxisState x = machine.Axes [0], y = machine.Axes [1];
      // The limits fill the control less a margin, the second axis upwards.
      const int margin = 40;
      float scale = (float)System.Math.Min ((Width - 2 * margin) / System.Math.Max (x.Limits.WidthInMm, 1e-6),
                                            (Height - 2 * margin) / System.Math.Max (y.Limits.WidthInMm, 1e-6));
      System.Func<double, double, PointF> point = (xMm, yMm) => new PointF (
        margin + (float)(xMm - x.Limits.Min) * scale, Height - margin - (float)(yMm - y.Limits.Min) * scale);
      System.Func<double, double, double, double, RectangleF> rectangle = (x0, y0, x1, y1) => {
        PointF a = point (x0, y1), b = point (x1, y0);
        return new RectangleF (a.X, a.Y, b.X - a.X, b.Y - a.Y);
      };
      e.Graphics.DrawRectangle (Pens.Gray, Rectangle.Round (rectangle (x.Limits.Min, y.Limits.Min, x.Limits.Max, y.Limits.Max)));
      e.Graphics.DrawRectangle (Pens.Blue, Rectangle.Round (rectangle (
        x.PartLocationInMm + x.PartExtent.Min, y.PartLocationInMm + y.PartExtent.Min,
        x.PartLocationInMm + x.PartExtent.Max, y.PartLocationInMm + y.PartExtent.Max)));
      PointF tool = point (x.PositionInMm, y.PositionInMm);
      e.Graphics.DrawLine (Pens.Red, tool.X - 6, tool.Y, tool.X + 6, tool.Y);
      e.Graphics.DrawLine (Pens.Red, tool.X, tool.Y - 6, tool.X, tool.Y + 6);
    }
  }
}
