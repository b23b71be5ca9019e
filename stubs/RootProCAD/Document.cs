// Stand-in for the RootPro CAD host API (RootPro CAD ホスト API の代用品): only the members that the add-in calls,
// and the host's part of loading an add-in into an application that has a document.
using System.Collections.Generic;
using RootPro.RootProCAD.Command;
using RootPro.RootProCAD.Geometry;

namespace RootPro.RootProCAD
{
    /// <summary>
    /// ホスト（アプリケーション）：ドキュメントを持ち、アドインをロード・アンロードする
    /// </summary>
    public class Application
    {
        public Document ActiveDocument { get; } = new Document();
        public CommandManager CommandManager { get; } = new CommandManager();
        public GeometryFactory Geometry { get; } = new GeometryFactory();

        public void LoadAddIn(ApplicationEntryPoint addIn)
        {
            addIn.ActiveDocument = ActiveDocument;
            addIn.CommandManager = CommandManager;
            addIn.Geometry = Geometry;
            addIn.FinishInitialization();
        }

        public void UnloadAddIn(ApplicationEntryPoint addIn)
        {
            addIn.OnShutdown();
        }
    }

    public class ApplicationEntryPoint
    {
        public Document ActiveDocument { get; internal set; }
        public CommandManager CommandManager { get; internal set; }
        public GeometryFactory Geometry { get; internal set; }

        protected internal virtual void FinishInitialization()
        {
        }

        protected internal virtual void OnShutdown()
        {
        }

        protected virtual string PrimaryCookie
        {
            get { return GetType().Name; }
        }
    }

    public class Document
    {
        public DrawingCollection Drawings { get; } = new DrawingCollection();
        public Drawing CurrentDrawing { get; set; }
        public TextSettings TextSettings { get; } = new TextSettings();
        public UndoManager UndoManager { get; } = new UndoManager();
        public LinetypeCollection Linetypes { get; } = new LinetypeCollection();
        public ColorCollection Colors { get; } = new ColorCollection();
    }

    public class DrawingCollection : List<Drawing>
    {
        //名前で部分図を取得（無い時は null）
        public Drawing this[string name]
        {
            get { return Find(d => d.Name == name); }
        }
    }

    public class Drawing
    {
        public string Name { get; set; }
        public ShapeCollection Shapes { get; } = new ShapeCollection();
    }

    public class ShapeCollection : List<Shape>
    {
        //次の図形（null で最初の図形、最後の次は null）
        public Shape GetNextShape(Shape shape)
        {
            int next = shape == null ? 0 : IndexOf(shape) + 1;
            return next < Count ? this[next] : null;
        }

        public LineShape AddLine(Point2d start, Point2d end)
        {
            LineShape line = new LineShape { StartPoint = start, EndPoint = end };
            Add(line);
            return line;
        }

        public TextShape AddText(string text, Point2d point, double angle)
        {
            TextShape txt = new TextShape { Text = text, Point = point, Angle = angle };
            Add(txt);
            return txt;
        }
    }

    public abstract class Shape
    {
    }

    public class DrawComponentShape : Shape
    {
        public DrawComponentMaster Master { get; set; }
        public ShapeAttributeCollection Attributes { get; } = new ShapeAttributeCollection();
    }

    public class DrawComponentMaster
    {
        public string Name { get; set; }
    }

    public class ShapeAttributeCollection : List<ShapeAttribute>
    {
        public int IndexOfName(string name)
        {
            return FindIndex(a => a.Name == name);
        }
    }

    public class ShapeAttribute
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class LineShape : Shape
    {
        public Point2d StartPoint { get; set; }
        public Point2d EndPoint { get; set; }
        public Linetype Linetype { get; set; }
    }

    public class TextShape : Shape
    {
        public string Text { get; set; }
        public Point2d Point { get; set; }
        public double Angle { get; set; }
        public Color Color { get; set; }
        public Alignment Alignment { get; set; }
    }

    public enum Alignment
    {
        LEFT,
        RIGHT
    }

    public class TextSettings
    {
        public double FontHeight { get; set; } = 2.5;
    }

    /// <summary>
    /// アンドゥ単位：開始から終了までを一つの単位として数える
    /// </summary>
    public class UndoManager
    {
        public bool IsUnitOpen { get; private set; }
        public int UnitCount { get; private set; }

        public void BeginUndoUnit()
        {
            IsUnitOpen = true;
        }

        public void EndUndoUnit()
        {
            IsUnitOpen = false;
            UnitCount++;
        }
    }

    public class Numbered
    {
        public int Number { get; internal set; }
    }

    public class Linetype : Numbered
    {
    }

    public class Color : Numbered
    {
    }

    //番号ごとにドキュメントの要素を一つ持つ
    public class NumberedCollection<T> where T : Numbered, new()
    {
        readonly Dictionary<int, T> items = new Dictionary<int, T>();

        protected T GetByNumber(int number)
        {
            if (!items.ContainsKey(number))
            {
                items[number] = new T { Number = number };
            }
            return items[number];
        }
    }

    public class LinetypeCollection : NumberedCollection<Linetype>
    {
        public Linetype GetLinetypeByNumber(int number)
        {
            return GetByNumber(number);
        }
    }

    public class ColorCollection : NumberedCollection<Color>
    {
        public Color GetColorByNumber(int number)
        {
            return GetByNumber(number);
        }
    }
}

namespace RootPro.RootProCAD.Geometry
{
    public struct Point2d
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    public class GeometryFactory
    {
        public Point2d CreatePoint(double x, double y)
        {
            return new Point2d { X = x, Y = y };
        }
    }
}
