// Stand-in for the RootPro CAD host API (RootPro CAD ホスト API の代用品): the commands that the add-in registers,
// and the host's part of running them (the click on a macro command, the point pick).
using System.Collections.Generic;
using RootPro.RootProCAD.Geometry;

namespace RootPro.RootProCAD.Command
{
    public delegate void MacroCommandCallback();

    public class MacroCommand
    {
        public string Group { get; set; }
        public string Name { get; set; }
        public MacroCommandCallback Callback { get; set; }
    }

    public class CommandManager
    {
        public List<MacroCommand> MacroCommands { get; } = new List<MacroCommand>();
        public Dictionary<string, Command> Commands { get; } = new Dictionary<string, Command>();
        public Command RunningCommand { get; private set; }

        public void AddMacroCommand(string group, string name, MacroCommandCallback callback)
        {
            MacroCommands.Add(new MacroCommand { Group = group, Name = name, Callback = callback });
        }

        //同じメソッドを指すコールバックのマクロコマンドを削除
        public void RemoveMacroCommand(MacroCommandCallback callback)
        {
            MacroCommands.RemoveAll(m => m.Callback.Equals(callback));
        }

        public Command AddCommand(string registeredName)
        {
            Command command = new Command();
            Commands.Add(registeredName, command);
            return command;
        }

        public void RemoveCommand(string registeredName)
        {
            Commands.Remove(registeredName);
        }

        public void ExecuteCommand(string registeredName)
        {
            RunningCommand = Commands[registeredName];
        }

        //ユーザーがマクロコマンドをクリック
        public void ClickMacroCommand(string name)
        {
            MacroCommands.Find(m => m.Name == name).Callback();
        }

        //ユーザーが実行中のコマンドで点を指示
        public void PickPoint(Point2d point)
        {
            PointParameterItem item = (PointParameterItem)RunningCommand.ParameterGroups.Find(p => p.ParameterType == ParameterItemType.POINT);
            item.Point = point;
            RunningCommand.OnParameterChanged(new CommandParameterChangedEventArgs(item.ID));
        }
    }

    public class Command
    {
        public string Name { get; set; }
        public ParameterGroupCollection ParameterGroups { get; } = new ParameterGroupCollection();

        public event CommandParameterChangedEventHandler ParameterChanged;

        public ParameterItem GetParameterItemByID(int id)
        {
            return ParameterGroups.Find(p => p.ID == id);
        }

        internal void OnParameterChanged(CommandParameterChangedEventArgs e)
        {
            if (ParameterChanged != null)
            {
                ParameterChanged(this, e);
            }
        }
    }

    public class ParameterGroupCollection : List<ParameterItem>
    {
        public void Add(ParameterItemType type, int id, string caption)
        {
            //点のパラメータは座標を持つ
            Add(new PointParameterItem { ParameterType = type, ID = id, Caption = caption });
        }
    }

    public enum ParameterItemType
    {
        POINT
    }

    public class ParameterItem
    {
        public ParameterItemType ParameterType { get; internal set; }
        public int ID { get; internal set; }
        public string Caption { get; internal set; }
    }

    public class PointParameterItem : ParameterItem
    {
        public Point2d Point { get; set; }
    }

    public delegate void CommandParameterChangedEventHandler(object sender, CommandParameterChangedEventArgs e);

    public class CommandParameterChangedEventArgs : System.EventArgs
    {
        public CommandParameterChangedEventArgs(int parameterID)
        {
            ParameterID = parameterID;
        }

        public int ParameterID { get; }
        public CommandState CommandState { get; set; }
    }

    public enum CommandState
    {
        READY
    }
}
