/*
 * Exercises the add-in against the host classes in stubs. Load places parts in a named drawing,
 * makes the empty SHEET drawing current and loads the add-in. PickTableCorner then clicks the
 * table macro and picks a point. The tests check what loading registers and unloading removes, and
 * the price table drawn on SHEET inside one undo unit. They also check that a missing drawing or
 * missing prices shows a message and draws nothing. xUnit builds a new instance for each test, so
 * app and sheet start fresh every time.
 */
using System.Collections.Generic;
using RCAddInAttributeListCS;
using RootPro.RootProCAD;
using RootPro.RootProCAD.Command;
using Xunit;

public class AppAddInTests
{
    readonly Application app = new Application();
    readonly Drawing sheet = new Drawing { Name = "SHEET" };

    //部分図 drawingName に作図部品 PART[=PRICE] を配置し、アドインをロードする
    AppAddIn Load(string drawingName, params string[] parts)
    {
        Drawing drawing = new Drawing { Name = drawingName };
        foreach (string p in parts)
        {
            string[] part = p.Split('=');
            DrawComponentShape shape = new DrawComponentShape { Master = new DrawComponentMaster { Name = part[0] } };
            if (part.Length > 1)
            {
                shape.Attributes.Add(new ShapeAttribute { Name = "PRICE", Value = part[1] });
            }
            drawing.Shapes.Add(shape);
        }
        // Every source drawing also holds a plain line, and the expected table leaves it out.
        drawing.Shapes.Add(new LineShape());
        app.ActiveDocument.Drawings.Add(drawing);
        app.ActiveDocument.Drawings.Add(sheet);
        app.ActiveDocument.CurrentDrawing = sheet;
        AppAddIn addIn = new AppAddIn();
        app.LoadAddIn(addIn);
        return addIn;
    }

    void PickTableCorner()
    {
        // The click must come first, because PickPoint works on the command the click left
        // running; (10, 100) becomes the table's top left corner, where the first expected line
        // starts.
        app.CommandManager.ClickMacroCommand("表の作成");
        app.CommandManager.PickPoint(app.Geometry.CreatePoint(10, 100));
    }

    [Fact]
    public void LoadingRegistersTheCommandsAndUnloadingRemovesThem()
    {
        AppAddIn addIn = Load("FLOOR");
        CommandManager manager = app.CommandManager;
        MacroCommand macro = Assert.Single(manager.MacroCommands);
        Assert.Equal("RCAddInAttributeListCS", macro.Group);
        Assert.Equal("表の作成", macro.Name);
        Command command = manager.Commands["DrawListCS"];
        Assert.Equal("表の作成", command.Name);
        ParameterItem item = Assert.Single(command.ParameterGroups);
        Assert.Equal(ParameterItemType.POINT, item.ParameterType);
        Assert.Equal(0, item.ID);
        Assert.Equal("配置点座標(左上)", item.Caption);

        app.UnloadAddIn(addIn);
        Assert.Empty(manager.MacroCommands);
        Assert.Empty(manager.Commands);
    }

    [Fact]
    public void PickedPointDrawsThePriceTableOfFloor()
    {
        // BOLT=120 twice gives a count of 2 and an amount of 240, and NUT=30 gives 1 and 30;
        // WASHER has no PRICE and is not listed, so the total row reads 3 and 270.
        Load("FLOOR", "BOLT=120", "NUT=30", "WASHER", "BOLT=120");
        PickTableCorner();

        //文字高 2.5：列幅 20, 7.5, 12.5、余白 0.5、行高 3.5、見出し＋2部品＋合計の4行
        List<string> drawn = sheet.Shapes.ConvertAll(s => s is LineShape line
            ? string.Format("{0},{1} {2},{3} linetype {4}", line.StartPoint.X, line.StartPoint.Y, line.EndPoint.X, line.EndPoint.Y, line.Linetype.Number)
            : string.Format("{0} {1},{2} {3} color {4}", ((TextShape)s).Text, ((TextShape)s).Point.X, ((TextShape)s).Point.Y, ((TextShape)s).Alignment, ((TextShape)s).Color.Number));
        // Rows step down by 3.5 from 100 to 86, and columns sit at 10, 30, 37.5 and 50. Left texts
        // start 0.5 inside, at 10.5, and right texts end 0.5 inside, at 37 and 49.5. Each text
        // sits 0.5 above its row's bottom, as in 96.5 + 0.5 = 97.
        Assert.Equal(new[]
        {
            "10,100 50,100 linetype 1", "10,96.5 50,96.5 linetype 1", "10,93 50,93 linetype 1",
            "10,89.5 50,89.5 linetype 1", "10,86 50,86 linetype 1",
            "10,100 10,86 linetype 1", "30,100 30,86 linetype 1", "37.5,100 37.5,86 linetype 1", "50,100 50,86 linetype 1",
            "部品名 10.5,97 LEFT color 1", "個数 37,97 RIGHT color 1", "金額 49.5,97 RIGHT color 1",
            "BOLT 10.5,93.5 LEFT color 1", "2 37,93.5 RIGHT color 1", "240 49.5,93.5 RIGHT color 1",
            "NUT 10.5,90 LEFT color 1", "1 37,90 RIGHT color 1", "30 49.5,90 RIGHT color 1",
            "合計 10.5,86.5 LEFT color 1", "3 37,86.5 RIGHT color 1", "270 49.5,86.5 RIGHT color 1",
        }, drawn);
        Assert.Equal(1, app.ActiveDocument.UndoManager.UnitCount);
        Assert.False(app.ActiveDocument.UndoManager.IsUnitOpen);
    }

    //部分図 FLOOR が無い時、PRICE 付きの作図部品が無い時：メッセージを表示して何も作図しない
    [Theory]
    [InlineData("SHEET2", "BOLT=120")]
    [InlineData("FLOOR", "WASHER")]
    public void MistakeShowsMessageAndDrawsNothing(string drawingName, string part)
    {
        Load(drawingName, part);
        bool shown = false;
        // A Windows Forms timer ticks on this thread only while a message loop runs, so a modal
        // form opened by the pick delivers the ticks. Closing the first open form lets the pick
        // return, and shown records that a form appeared.
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
        timer.Tick += (sender, e) =>
        {
            if (System.Windows.Forms.Application.OpenForms.Count > 0)
            {
                shown = true;
                System.Windows.Forms.Application.OpenForms[0].Close();
            }
        };
        timer.Start();
        PickTableCorner();
        // The timer is stopped so that no tick can close a form after the pick has returned.
        timer.Stop();

        Assert.True(shown);
        Assert.Empty(sheet.Shapes);
        Assert.Equal(0, app.ActiveDocument.UndoManager.UnitCount);
    }
}
