// RootPro CAD の役をする例：引数 DRAWING X Y [PART[=PRICE] ...]
// 部分図 DRAWING（カレント）に作図部品を配置し、アドインをロードして「表の作成」をクリック、(X, Y) を指示して図形を表示する
using System;
using RCAddInAttributeListCS;
using RootPro.RootProCAD;

static class Program
{
    static void Main(string[] args)
    {
        Application app = new Application();
        // args[0] names the drawing, and args[1] and args[2] are the X and Y of the pick; with
        // fewer than three arguments, this line or the pick throws an IndexOutOfRangeException.
        Drawing drawing = new Drawing { Name = args[0] };
        app.ActiveDocument.Drawings.Add(drawing);
        app.ActiveDocument.CurrentDrawing = drawing;
        for (int i = 3; i < args.Length; i++)
        {
            // A part argument such as BOLT=120 splits into the name BOLT and a PRICE attribute of
            // 120; WASHER has no '=', gives one element and gets no attribute.
            string[] part = args[i].Split('=');
            DrawComponentShape shape = new DrawComponentShape { Master = new DrawComponentMaster { Name = part[0] } };
            if (part.Length > 1)
            {
                shape.Attributes.Add(new ShapeAttribute { Name = "PRICE", Value = part[1] });
            }
            drawing.Shapes.Add(shape);
        }

        AppAddIn addIn = new AppAddIn();
        app.LoadAddIn(addIn);
        // The list is printed once after loading and once after unloading, so the two lines show
        // what the add-in registered and whether it was taken away again.
        PrintMacroCommands(app, "loaded");
        app.CommandManager.ClickMacroCommand("表の作成");
        // PickPoint works on CommandManager.RunningCommand, so it must follow the click that
        // starts the command; double.Parse throws on text that is not a number.
        app.CommandManager.PickPoint(app.Geometry.CreatePoint(double.Parse(args[1]), double.Parse(args[2])));

        foreach (Shape shape in drawing.Shapes)
        {
            if (shape is LineShape line)
            {
                Console.WriteLine("line ({0}, {1}) - ({2}, {3})", line.StartPoint.X, line.StartPoint.Y, line.EndPoint.X, line.EndPoint.Y);
            }
            else if (shape is TextShape text)
            {
                Console.WriteLine("text {0} ({1}, {2}) {3}", text.Text, text.Point.X, text.Point.Y, text.Alignment);
            }
            else
            {
                // Any shape that is neither a line nor a text is cast as a placed part, which is
                // the only other kind the loop above put into this drawing.
                Console.WriteLine("part {0}", ((DrawComponentShape)shape).Master.Name);
            }
        }
        app.UnloadAddIn(addIn);
        PrintMacroCommands(app, "unloaded");
    }

    static void PrintMacroCommands(Application app, string state)
    {
        Console.WriteLine("{0}: macro commands [{1}]", state, string.Join(", ", app.CommandManager.MacroCommands.ConvertAll(m => m.Name)));
    }
}
