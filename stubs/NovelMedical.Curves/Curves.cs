// Stand-in for the workstation's curve library: the point and curve types, and a plain chart that
// draws each curve as a line in its colour, scaled to the chart's size, with a legend of names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using NovelMedical.Curves.Common;
using NovelMedical.Curves.Plotter.Base;

namespace NovelMedical.Curves.Common
{
    public class PointC
    {
        public double X { get; set; }
        public double Y { get; set; }
    }
}

namespace NovelMedical.Curves.Plotter.Base
{
    public class NovelCurveStruct
    {
        public class NovelCurveChartInfo
        {
            public string CurveTitle = "";
            public string XTitle = "";
            public string YTitle = "";
            public double XMinValue;
            public double YMinValue;
            public double XScaleValue;
            public double XSecScaleValue;
        }

        public class NovelCurveInfo
        {
            public Brush CurveColor = Brushes.Black;
            public string Name = "";
            public List<PointC> CurvePointCollection = new List<PointC>();
        }
    }
}

namespace NovelMedical.Curves.Controls
{
    public class NovelCurveChart : Canvas
    {
        private readonly List<NovelCurveStruct.NovelCurveInfo> m_curves = new List<NovelCurveStruct.NovelCurveInfo>();
        private NovelCurveStruct.NovelCurveChartInfo m_chartInfo = new NovelCurveStruct.NovelCurveChartInfo();

        public NovelCurveChart()
        {
            ClipToBounds = true;
            SizeChanged += (sender, e) => Draw();
        }

        public void RemoveAllCurves()
        {
            m_curves.Clear();
            Draw();
        }

        public void AddCurves(List<NovelCurveStruct.NovelCurveInfo> curves, NovelCurveStruct.NovelCurveChartInfo chartInfo)
        {
            m_curves.AddRange(curves);
            m_chartInfo = chartInfo;
            Draw();
        }

        private void Draw()
        {
            Children.Clear();
            StackPanel legend = new StackPanel();
            legend.Children.Add(new TextBlock { Text = m_chartInfo.CurveTitle + " (" + m_chartInfo.XTitle + " / " + m_chartInfo.YTitle + ")" });
            Children.Add(legend);

            List<PointC> points = m_curves.SelectMany(curve => curve.CurvePointCollection).ToList();
            if (points.Count == 0)
                return;
            double xMin = m_chartInfo.XMinValue, yMin = m_chartInfo.YMinValue;
            double xRange = Math.Max(points.Max(p => p.X) - xMin, 1), yRange = Math.Max(points.Max(p => p.Y) - yMin, 1);
            foreach (NovelCurveStruct.NovelCurveInfo curve in m_curves)
            {
                legend.Children.Add(new TextBlock { Text = curve.Name, Foreground = curve.CurveColor });
                Children.Add(new Polyline
                {
                    Stroke = curve.CurveColor,
                    Points = new PointCollection(curve.CurvePointCollection.Select(p =>
                        new Point((p.X - xMin) / xRange * ActualWidth, ActualHeight - (p.Y - yMin) / yRange * ActualHeight)))
                });
            }
        }
    }
}
