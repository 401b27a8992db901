// Stand-in for SpaceClaim's add-in API (SpaceClaim.Api.V11.dll), which only the SpaceClaim program ships:
// the members the add-in calls, plus the few its stand-in host needs, working in memory.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SpaceClaim.Api.V11.Extensibility;

namespace SpaceClaim.Api.V11
{
    public class Command
    {
        private static readonly Dictionary<string, Command> commands = new Dictionary<string, Command>();
        internal Action Updating, Executing;

        private Command(string name) { Name = name; }

        public string Name { get; }
        public string Text { get; set; }
        public string Hint { get; set; }
        public Image Image { get; set; }
        public bool IsEnabled { get; set; } = true;

        public static IEnumerable<Command> AllCommands => commands.Values.ToList();

        public static Command Create(string name)
        {
            if (commands.ContainsKey(name))
                throw new ArgumentException("A command named " + name + " already exists.");
            return commands[name] = new Command(name);
        }

        public static Command GetCommand(string name)
        {
            commands.TryGetValue(name, out Command command);
            return command;
        }

        public void Delete() { commands.Remove(Name); }

        public void Update() { Updating?.Invoke(); }

        public void Execute()
        {
            Update();
            if (IsEnabled)
                Executing?.Invoke();
        }
    }

    public class ExecutionContext { }

    public delegate void Task();

    public static class WriteBlock
    {
        internal static bool IsOpen;

        /// <summary>
        /// The description is ignored here, whereas SpaceClaim uses it to label the step that the
        /// write block records in the undo history.
        /// </summary>
        public static void ExecuteTask(string description, Task task)
        {
            IsOpen = true;
            try { task(); }
            finally { IsOpen = false; }
        }
    }

    public interface IDocObject
    {
        IDocObject Master { get; }
    }

    public interface IPart : IDocObject
    {
        new Part Master { get; }
    }

    public abstract class DocObject : IDocObject
    {
        private readonly Dictionary<string, string> textAttributes = new Dictionary<string, string>();

        public IReadOnlyDictionary<string, string> TextAttributes => textAttributes;

        IDocObject IDocObject.Master => this;

        public void SetTextAttribute(string name, string value)
        {
            if (!WriteBlock.IsOpen)
                throw new InvalidOperationException("The document can only be modified inside a write block.");
            textAttributes[name] = value;
        }
    }

    public class Part : DocObject, IPart
    {
        public Part(string name) { Name = name; }

        public string Name { get; }
        public List<Component> Components { get; } = new List<Component>();
        public Part Master => this;
    }

    public class Component : DocObject
    {
        private Component(Part template) { Content = template; }

        public IPart Content { get; }

        public static Component Create(Part parent, Part template)
        {
            Component component = new Component(template);
            parent.Components.Add(component);
            return component;
        }
    }

    public class Document
    {
        public Document(string path)
        {
            Path = path;
            MainPart = new Part(System.IO.Path.GetFileNameWithoutExtension(path));
        }

        public string Path { get; }
        public Part MainPart { get; }
    }

    public class SelectionContext
    {
        public IDocObject SingleSelection { get; set; }
    }

    public class Window
    {
        public Window(Document document) { Document = document; }

        public static Window ActiveWindow { get; set; }
        public Document Document { get; }
        public SelectionContext ActiveContext { get; } = new SelectionContext();
    }

    public class ContextMenu
    {
        public List<ICollection<Command>> Groups { get; } = new List<ICollection<Command>>();

        public void AddGroup(ICollection<Command> commands) { Groups.Add(commands); }
    }

    public class ContextMenuEventArgs : EventArgs
    {
        public ContextMenu ContextMenu { get; } = new ContextMenu();
    }

    public static class Application
    {
        public static event EventHandler<ContextMenuEventArgs> ContextMenuOpening;

        // host side: what SpaceClaim does on a right-click, before it shows the menu
        public static ContextMenu OpenContextMenu()
        {
            ContextMenuEventArgs args = new ContextMenuEventArgs();
            ContextMenuOpening?.Invoke(null, args);
            return args.ContextMenu;
        }
    }
}

namespace SpaceClaim.Api.V11.Extensibility
{
    public abstract class AddIn { }

    public interface IExtensibility
    {
        bool Connect();
        void Disconnect();
    }

    public interface ICommandExtensibility
    {
        void Initialize();
    }

    public interface IRibbonExtensibility
    {
        string GetCustomUI();
    }

    public class CommandCapsule
    {
        private readonly string name, text, hint;
        private readonly Image image;

        public CommandCapsule(string name, string text) : this(name, text, null, null) { }

        public CommandCapsule(string name, string text, Image image, string hint)
        {
            this.name = name;
            this.text = text;
            this.image = image;
            this.hint = hint;
        }

        public Command Command { get; private set; }

        public void Initialize()
        {
            Command = Command.Create(name);
            Command.Text = text;
            Command.Hint = hint;
            Command.Image = image;
            Command.Updating = () => OnUpdate(Command);
            Command.Executing = () => OnExecute(Command, new ExecutionContext(), Rectangle.Empty);
        }

        protected virtual void OnUpdate(Command command) { }

        protected virtual void OnExecute(Command command, ExecutionContext context, Rectangle buttonRect) { }
    }
}
