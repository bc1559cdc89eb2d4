/*
 * Drives the Macro tab's private handlers by reflection through Members.Call and Field, then
 * checks the macro tree and the CSV file the tab writes. Each test runs inside WithTab, which
 * shows the tab in a form so its Load reads the template before the test starts. The helpers read
 * the tab's two trees, select rows, and push values into cells the way a closing editor would. In
 * the CSV each action is a column, and the rows give the device, the action, its data and each
 * macro's timings.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;
using JniorSupportTool;
using Xunit;
using static JniorTools.Tests.Members;

namespace JniorTools.Tests
{
    // The Macro tab makes, saves and opens macro files through its own code: the template, in-place edits, Save, Open.
    [Collection("Windows")]
    public class MacroTabTests
    {
        /// <summary>
        /// Uses the tab's own GetActions, so the nodes it returns can be handed back to Select and
        /// Edit, which find tree rows by these nodes as tags.
        /// </summary>
        static Node[] Actions(MacroControl control) { return (Node[])Call(control, "GetActions"); }

        static Node[] Macros(MacroControl control) { return (Node[])Call(control, "GetMacros"); }

        /// <summary>
        /// The property is read by reflection on the node's runtime type; the property must exist
        /// and hold a string, or the call throws.
        /// </summary>
        static string Get(Node node, string name)
        {
            return (string)node.GetType().GetProperty(name).GetValue(node);
        }

        // Selects a node in one of the tab's trees, as a click does.
        static void Select(MacroControl control, string tree, Node node)
        {
            TreeViewAdv view = (TreeViewAdv)Field(control, tree);
            // FindNodeByTag gives the view row whose Tag is the model node, and setting
            // SelectedNode selects it without any mouse input.
            view.SelectedNode = view.FindNodeByTag(node);
        }

        // Enters a value in a cell, as the cell's editor does when it closes.
        static void Edit(MacroControl control, string tree, string nodeControl, Node node, object value)
        {
            TreeNodeAdv viewNode = ((TreeViewAdv)Field(control, tree)).FindNodeByTag(node);
            // BindableControl.SetValue is non-public, so it is invoked by reflection on the named
            // node control, with the row and the new value.
            typeof(BindableControl).GetMethod("SetValue", Private).Invoke(Field(control, nodeControl), new object[] { viewNode, value });
        }

        // The steps of a macro as its tree shows them.
        static string[] Steps(MacroControl control, Node macro)
        {
            // Each child row's Tag is a step node, and its two parts are joined with one space,
            // e.g. "01:05" and "ROUT 1 Close Pulse 1 sec(s)".
            return ((TreeViewAdv)Field(control, "tvaMacros")).FindNodeByTag(macro).Children
                .Select(n => Get((Node)n.Tag, "Timing") + " " + Get((Node)n.Tag, "Description")).ToArray();
        }

        [Fact]
        public void MacroMadeOnTheTemplateIsSaved() => WithTab<MacroControl>((control, dir) =>
        {
            // The template read on Load has no actions and no macros, so the indexes below start
            // at zero.
            Assert.Empty(Actions(control));
            Assert.Empty(Macros(control));

            Call(control, "AddAction");
            Call(control, "AddAction");
            Node[] actions = Actions(control);
            // The device cell takes the name with the type in parentheses, and the step later
            // shows only "Projector_1".
            Edit(control, "tvaActions", "ncbDevice", actions[0], "Projector_1 (CHRISTIE)");
            Edit(control, "tvaActions", "ncbAction", actions[0], "Lamp On");
            Edit(control, "tvaActions", "ncbDevice", actions[1], "ROUT 1");
            Edit(control, "tvaActions", "ncbAction", actions[1], "Close Pulse");
            Call(control, "AddMacro");
            Node macro = Macros(control)[0];
            Edit(control, "tvaMacros", "ntbMacroName", macro, "Show_Start");
            // ROUT 1 is added first, yet the expected steps list Projector_1 first: once the edit
            // below moves ROUT 1 to 01:05, the steps follow their times.
            foreach (Node action in Enumerable.Reverse(actions))
            {
                // Both selections are set before AddToMacro is called, the action first and then
                // the macro.
                Select(control, "tvaActions", action);
                Select(control, "tvaMacros", macro);
                Call(control, "AddToMacro");
            }
            // The ROUT 1 step is found among the macro's child nodes by its Text and given the
            // time 01:05.
            Edit(control, "tvaMacros", "ntbTiming", macro.Nodes.Single(n => Get(n, "Text") == "ROUT 1"), "01:05");
            // Lamp On has no data, which leaves the trailing space. Close Pulse shows 1 sec(s)
            // although no edit set it, and the saved Data row writes it as 1.
            Assert.Equal(new[] { "00:00 Projector_1 Lamp On ", "01:05 ROUT 1 Close Pulse 1 sec(s)" }, Steps(control, macro));
            Assert.True(control.FileChanged);

            string path = Path.Combine(dir, "macro_test.csv");
            // SaveFile returns true when it has written to the path it is given, and that success
            // clears FileChanged.
            Assert.True((bool)Call(control, "SaveFile", path));
            // Columns follow the action list, not the step times. Each macro row holds the time of
            // each action in that action's column.
            Assert.Equal(new[] { "Macro Name,Projector_1 (CHRISTIE),ROUT 1", "Action,Lamp On,Close Pulse", "Data,,1", "Show_Start,00:00,01:05" },
                File.ReadAllLines(path));
            Assert.False(control.FileChanged);
        });

        [Fact]
        public void MacroFileIsOpenedInTimeOrderAndSavedWithoutARemovedAction() => WithTab<MacroControl>((control, dir) =>
        {
            string path = Path.Combine(dir, "macro_theatre.csv");
            // An empty cell in a macro row means that action is not in that macro, so Show_Start
            // uses Sound and ROUT 2, and Show_End uses ROUT 2 and the projector.
            File.WriteAllLines(path, new[] { "Macro Name,Sound (DOLBY_CP850),ROUT 2,Projector (CHRISTIE)",
                "Action,Fader Level,Close Pulse,Lamp Off", "Data,4,3,",
                "Show_Start,00:30,00:10,", "Show_End,,00:05,01:00" });
            Call(control, "LoadFile", path);

            Node[] actions = Actions(control);
            // The device type comes from the parentheses with the underscore turned into a space,
            // so DOLBY_CP850 becomes DOLBY CP850.
            Assert.Equal("DOLBY CP850", Get(actions[0], "DeviceType"));
            Assert.Equal("2", Get(actions[1], "Channel"));
            Node[] macros = Macros(control);
            Assert.Equal(new[] { "Show_Start", "Show_End" }, macros.Select(m => Get(m, "Text")));
            // The steps come in time order, so the 00:10 pulse precedes the 00:30 fader even
            // though its column comes later. A data value of 3 reads as "3 sec(s)" for the pulse,
            // while the fader's 4 stays bare.
            Assert.Equal(new[] { "00:10 ROUT 2 Close Pulse 3 sec(s)", "00:30 Sound Fader Level 4" }, Steps(control, macros[0]));

            // RemoveAction runs through Change. It is passed as a MethodInvoker so that Call's
            // parameter check can match the delegate type.
            Call(control, "Change", (MethodInvoker)(() => Call(control, "RemoveAction", actions[1])));
            // Saving over the same path drops the ROUT 2 column from every row, and Show_End keeps
            // its 01:00 lamp step.
            Assert.True((bool)Call(control, "SaveFile", path));
            Assert.Equal(new[] { "Macro Name,Sound (DOLBY_CP850),Projector (CHRISTIE)", "Action,Fader Level,Lamp Off", "Data,4,",
                "Show_Start,00:30,", "Show_End,,01:00" }, File.ReadAllLines(path));

            // Loading the template clears the macros, so everything the next LoadFile shows comes
            // from the saved file alone.
            Call(control, "LoadTemplateFile");
            Assert.Empty(Macros(control));
            Call(control, "LoadFile", path);
            // Index 1 is Show_End. With ROUT 2 gone only the lamp step is left, and Lamp Off has
            // no data, so the string ends in a space.
            Assert.Equal(new[] { "01:00 Projector Lamp Off " }, Steps(control, Macros(control)[1]));
        });
    }
}
