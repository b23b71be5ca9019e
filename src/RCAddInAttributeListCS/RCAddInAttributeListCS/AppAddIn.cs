/*
 * Adds a table-drawing command to the CAD application. At startup it registers a macro button and
 * a command with one point parameter, and at shutdown it removes both. Running the button executes
 * the command. When the point parameter changes, the handler walks the shapes of the "FLOOR"
 * drawing and groups every component shape that has a PRICE attribute by its master name, keeping
 * a count and a price sum for each. It then draws a three-column grid with one header row, one row
 * per part and one total row in the current drawing, with the picked point as the top-left corner.
 * All the lines and text go into one undo unit.
 */
using System;
using RootPro.RootProCAD;
using RootPro.RootProCAD.Command;
using RootPro.RootProCAD.Geometry;
using System.AddIn;
using System.Collections.Generic;
using System.Windows.Forms;

namespace RCAddInAttributeListCS
{
    /// <summary>
    /// The name "AppAddIn" matches the string returned by PrimaryCookie at the end of the class.
    /// </summary>
    [AddIn("AppAddIn", Version = "1.0", Publisher = "", Description = "")]
    public sealed class AppAddIn : RootPro.RootProCAD.ApplicationEntryPoint
    {
        //コマンドボタン名称
        string commandName = "表の作成";

        /// <summary>
        /// Startup registers the command under this name, MacroCommand executes it, and shutdown
        /// removes it, so all three must see the same string.
        /// </summary>
        string commandRegisteredName = "DrawListCS";

        #region アドインで実装されたスタートアップ イベント ハンドラー
        private void AppAddIn_Startup(object sender, System.EventArgs e)
        {
            // Shutdown builds a new delegate over this same method when it calls
            // RemoveMacroCommand.
            MacroCommandCallback command_callback = new MacroCommandCallback(MacroCommand);

            //コマンド登録
            CommandManager.AddMacroCommand("RCAddInAttributeListCS", commandName, command_callback);

            //新規コマンド登録
            Command command = CommandManager.AddCommand(commandRegisteredName);
            // The registered command shows the same caption as the macro button.
            command.Name = commandName;

            //パラメータリスト作成
            command.ParameterGroups.Add(ParameterItemType.POINT, 0, "配置点座標(左上)");

            //コールバックイベント追加
            command.ParameterChanged += new CommandParameterChangedEventHandler(command_ParameterChanged);
        }
        #endregion

        /// <summary>
        /// パラメーター変更コールバックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void command_ParameterChanged(object sender, CommandParameterChangedEventArgs e)
        {
            // The sender is the command registered in AppAddIn_Startup, so its parameter can be
            // looked up by the ID in the event args.
            Command command = (Command)sender;
            int id = e.ParameterID;
            ParameterItem paramItem = command.GetParameterItemByID(id);

            // Only the POINT parameter starts table drawing, and it is the only parameter added at
            // startup.
            switch (paramItem.ParameterType)
            {
                case ParameterItemType.POINT:
                    //配置点座標取得
                    Point2d locatePoint = ((PointParameterItem)paramItem).Point;

                    //作図部品リスト作成
                    DrawPriceList(locatePoint);
                    break;
            }
            // The state is set to READY after every parameter change, whether or not a table was
            // drawn.
            e.CommandState = CommandState.READY;
        }

        /// <summary>
        /// Callback for the macro button; it runs the registered command, whose ParameterChanged
        /// handler does the drawing.
        /// </summary>
        private void MacroCommand()
        {
            CommandManager.ExecuteCommand(commandRegisteredName);
        }

        #region アドイン実装コード用のユーザー追加メソッド
        /// <summary>
        /// FinishInitialization calls this before it raises Startup, so the handlers are attached
        /// in time to run.
        /// </summary>
        private void InternalStartup()
        {
            Startup += new System.EventHandler(AppAddIn_Startup);
            Shutdown += new System.EventHandler(AppAddIn_Shutdown);
        }

        #endregion

        #region アドインで実装されたシャットダウン イベント ハンドラー
        private void AppAddIn_Shutdown(object sender, System.EventArgs e)
        {
            // Unregisters the macro and the command by the same callback method and name that were
            // used at startup.
            CommandManager.RemoveMacroCommand(new MacroCommandCallback(MacroCommand));
            CommandManager.RemoveCommand(commandRegisteredName);
        }

        #endregion

        #region アドイン作成者が生成したコード用のユーザー メソッド

        /// <summary>
        /// Tallies the priced component shapes of the "FLOOR" drawing, then hands the totals and
        /// the picked point to DrawListLineText.
        /// </summary>
        private void DrawPriceList(Point2d point)
        {
            Drawing floorDrawing = ActiveDocument.Drawings["FLOOR"];
            // Without a "FLOOR" drawing the method shows a message and draws nothing.
            if (floorDrawing == null)
            {
                MessageBox.Show("部分図「FLOOR」がありません。サンプル用の図面ファイルを開いてください。");
                return;
            }

            //リスト用ハッシュテーブル
            Cursor.Current = Cursors.WaitCursor;
            // Each key is a master name and each value holds two numbers: [0] is the count and [1]
            // is the price sum. For example, two "Desk" shapes priced 100 and 150 give {2, 250}.
            Dictionary<string, int[]> priceDict = new Dictionary<string, int[]>();

            //各図形のループ処理
            Shape shape = null;
            // Passing null starts the walk at the first shape, and each later call passes the
            // current shape until null comes back.
            shape = floorDrawing.Shapes.GetNextShape(shape);
            while (shape != null)
            {
                //図形の部品名と属性の数量で集計
                if (shape is DrawComponentShape)
                {
                    DrawComponentShape drawComponentShape = (DrawComponentShape)shape;

                    //部品名取得
                    string partsName = drawComponentShape.Master.Name;

                    //属性取得
                    ShapeAttributeCollection attributes = drawComponentShape.Attributes;
                    int index = attributes.IndexOfName("PRICE");
                    // A negative index means the shape has no PRICE attribute, so it is not
                    // counted. The value is read with Int32.Parse, which throws on text that is
                    // not an integer.
                    if (index >= 0)
                    {
                        //リストに追加
                        int price = Int32.Parse(attributes[index].Value);

                        int[] lst;
                        if (!priceDict.TryGetValue(partsName, out lst))
                        {
                            lst = new int[2];
                            lst[0] = 1;
                            lst[1] = price;
                            priceDict.Add(partsName, lst);
                        }
                        else
                        {
                            lst[0] += 1;
                            lst[1] += price;
                            priceDict[partsName] = lst;
                        }
                    }
                }
                shape = floorDrawing.Shapes.GetNextShape(shape);
            }

            // If no shape had a PRICE attribute, a message is shown and no table is drawn.
            if (priceDict.Count == 0)
            {
                MessageBox.Show("属性に「PRICE」が設定された作図部品が配置されていません。");
                return;
            }

            DrawListLineText(point, priceDict);
        }

        /// <summary>
        /// Draws the grid and the text. Rows go downward from locatePoint, so Y decreases row by
        /// row.
        /// </summary>
        private void DrawListLineText(Point2d locatePoint, Dictionary<string, int[]> priceDict)
        {
            Document doc = ActiveDocument;
            Drawing drawing = doc.CurrentDrawing;
            TextSettings textSetting = doc.TextSettings;

            //行数
            int row = 1 + priceDict.Count + 1;

            //テキスト高
            double textHeight = textSetting.FontHeight;

            //列幅配列
            double[] columnSizeArray = { textHeight * 8, textHeight * 3, textHeight * 5 };

            //全体幅取得
            double tblWidth = 0;
            // Column widths are 8, 3 and 5 text heights. With a height of 2.5 the widths are 20,
            // 7.5 and 12.5, the total width is 40, the margin is 0.5 and a row is 3.5 high. Three
            // parts make 5 rows and a table height of 17.5.
            for (int i = 0; i < columnSizeArray.Length; i++)
            {
                tblWidth += columnSizeArray[i];
            }

            //表の余白
            double tblMargin = textHeight * 0.2;

            //表の行幅
            double rowHeight = textHeight + tblMargin * 2;

            //表の高さ
            double tblHeight = rowHeight * row;

            //描画開始
            doc.UndoManager.BeginUndoUnit();

            //横線描画
            for (int i = 0; i <= row; i++)
            {
                // The loop runs row + 1 times, so it draws the top edge, every row divider and the
                // bottom edge.
                Point2d startPoint = Geometry.CreatePoint(locatePoint.X, locatePoint.Y - (rowHeight * i));
                Point2d endPoint = Geometry.CreatePoint(locatePoint.X + tblWidth, locatePoint.Y - (rowHeight * i));
                LineShape s = drawing.Shapes.AddLine(startPoint, endPoint);
                // Every grid line gets linetype number 1.
                s.Linetype = doc.Linetypes.GetLinetypeByNumber(1);              //線種
            }

            //縦線描画
            //最初の列の位置
            double prevColumnX = 0;
            //縦線描画
            for (int i = 0; i <= columnSizeArray.Length; i++)
            {
                //列の位置計算
                double columnX = 0;
                // Each X is the previous X plus the width of the column before it. In the example
                // above the lines fall at x, x+20, x+27.5 and x+40, one more line than there are
                // columns.
                if (i == 0)
                {
                    columnX = locatePoint.X;
                }
                else
                {
                    columnX = prevColumnX + columnSizeArray[i - 1];
                }

                Point2d startPoint = Geometry.CreatePoint(columnX, locatePoint.Y);
                Point2d endPoint = Geometry.CreatePoint(columnX, locatePoint.Y - tblHeight);
                LineShape s = drawing.Shapes.AddLine(startPoint, endPoint);
                s.Linetype = doc.Linetypes.GetLinetypeByNumber(1);      //線種
                //最初の列の位置
                prevColumnX = columnX;
            }
            //テキスト表示
            string[] textLine = new string[3];
            // The first column's text starts one margin right of the table's left edge. The other
            // two columns are anchored one margin left of their right borders, and DrawPriceText
            // right-aligns them there.
            double[] textLocatePointX = new double[3];
            textLocatePointX[0] = locatePoint.X + tblMargin;
            textLocatePointX[1] = (locatePoint.X + columnSizeArray[0] + columnSizeArray[1]) - tblMargin;
            textLocatePointX[2] = (locatePoint.X + columnSizeArray[0] + columnSizeArray[1] + columnSizeArray[2]) - tblMargin;
            textLine[0] = "部品名";
            textLine[1] = "個数";
            textLine[2] = "金額";
            // The header text sits one margin above the bottom line of the first row, and each
            // later row moves down by exactly rowHeight.
            double textLocatePointY = locatePoint.Y - rowHeight + tblMargin;
            //見出しのテキスト表示
            DrawPriceText(doc, drawing, textLine, textLocatePointX, textLocatePointY);

            // These running totals are filled as the part rows are drawn, then written in the last
            // row.
            int totalNo = 0;
            int totalPrice = 0;

            //リストの描画
            foreach (string partsName in priceDict.Keys)
            {
                // Part rows follow the dictionary's key order.
                int[] lst = priceDict[partsName];
                int no = lst[0];
                int price = lst[1];
                totalNo += no;
                totalPrice += price;
                textLine[0] = partsName;
                textLine[1] = no.ToString();
                textLine[2] = price.ToString();
                textLocatePointY -= rowHeight;
                DrawPriceText(doc, drawing, textLine, textLocatePointX, textLocatePointY);
            }

            //トータルのテキスト表示
            textLine[0] = "合計";
            // The total row goes last, one row below the final part row.
            textLine[1] = totalNo.ToString();
            textLine[2] = totalPrice.ToString();
            textLocatePointY -= rowHeight;
            DrawPriceText(doc, drawing, textLine, textLocatePointX, textLocatePointY);

            //描画終了
            doc.UndoManager.EndUndoUnit();
        }

        #region テキスト表示
        /// <summary>
        /// テキスト表示
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="drawing"></param>
        /// <param name="textLine"></param>
        /// <param name="textLocatePointX"></param>
        /// <param name="textLocatePointY"></param>
        private void DrawPriceText(Document doc, Drawing drawing, string[] textLine, double[] textLocatePointX, double textLocatePointY)
        {
            //左端
            Point2d locatePoint = Geometry.CreatePoint(0, textLocatePointY);
            // One point is reused for all three cells, and only X changes between them.
            locatePoint.X = textLocatePointX[0];
            TextShape txt = drawing.Shapes.AddText(textLine[0], locatePoint, 0);
            // All table text gets color number 1. The first column is left-aligned and the count
            // and price columns are right-aligned.
            txt.Color = doc.Colors.GetColorByNumber(1);
            txt.Alignment = Alignment.LEFT;

            //中央
            locatePoint.X = textLocatePointX[1];
            TextShape txt1 = drawing.Shapes.AddText(textLine[1], locatePoint, 0);
            txt1.Color = doc.Colors.GetColorByNumber(1);
            txt1.Alignment = Alignment.RIGHT;

            //右端
            locatePoint.X = textLocatePointX[2];
            TextShape txt2 = drawing.Shapes.AddText(textLine[2], locatePoint, 0);
            txt2.Color = doc.Colors.GetColorByNumber(1);
            txt2.Alignment = Alignment.RIGHT;
        }
        #endregion

        #endregion

        #region アドインの初期化と終了処理
        /// <summary>
        /// These events are raised from FinishInitialization and OnShutdown, and InternalStartup
        /// attaches the handlers to them.
        /// </summary>
        public event System.EventHandler Startup;
        public event System.EventHandler Shutdown;

        [System.Diagnostics.DebuggerNonUserCode]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private void OnStartup()
        {
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected override void FinishInitialization()
        {
            // The base class finishes first, then the handlers are attached, then Startup is
            // raised. Raising Startup before InternalStartup would find no handlers.
            base.FinishInitialization();
            OnStartup();
            InternalStartup();
            if (Startup != null)
            {
                Startup(this, System.EventArgs.Empty);
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected override void OnShutdown()
        {
            // Shutdown is raised before base.OnShutdown, so the commands are removed while the
            // base class is still active.
            if (Shutdown != null)
            {
                Shutdown(this, System.EventArgs.Empty);
            }
            base.OnShutdown();
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected override string PrimaryCookie
        {
            get
            {
                // Returns the same name given in the AddIn attribute on the class.
                return "AppAddIn";
            }
        }
        #endregion
    }
}
