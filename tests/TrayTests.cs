/*
 * Tests the tray's menu and the GLK/GLC driver's configuration dialog end to end, inside the
 * server collection. The helpers find menu items by text, the open dialog by its title and its
 * combo boxes by Tag, and OpenDialog rebuilds the menu before clicking Configure. The test adds
 * the driver from the menu, then fills in and tests the dialog with a SerialPanel's port and saves
 * it. It checks that the GLK display appears and that the choices come back when the dialog is
 * reopened. The driver is removed in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DriverCore;
using DriverCoreTray;
using Xunit;

namespace Tests
{
    [Collection("server")]
    public class TrayTests
    {
        /// <summary>
        /// Menu text of the driver under test, used both to add it and to find its submenu.
        /// </summary>
        const string GlcName = "Matrix Orbital GLK/GLC Display driver";

        static MenuItem Item(Menu menu, string text)
        {
            // Single throws unless exactly one item carries the text.
            return menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == text);
        }

        static Form OpenDialog(Tray tray)
        {
            // The menu is rebuilt so it has an entry for a driver added since the last build.
            tray.BuildMenu();
            Item(Item(tray.Menu, GlcName), "Configure").PerformClick();
            return Application.OpenForms.Cast<Form>().Single(f => f.Text == "Matrix Orbital GLK/GLC Configuration");
        }

        static ComboBox Combo(Form form, string id)
        {
            // Combo boxes are told apart by their string Tag, such as "COM" or "baud".
            return form.Controls.OfType<ComboBox>().Single(c => (string)c.Tag == id);
        }

        static string Selected(Form form, string id)
        {
            return Combo(form, id).SelectedItem.ToString();
        }

        static void Select(Form form, string id, string value)
        {
            ComboBox combo = Combo(form, id);
            combo.SelectedItem = combo.Items.Cast<object>().Single(i => i.ToString() == value);
        }

        [Fact]
        public void GlcAddedAndConfiguredThroughTheTrayDialog()
        {
            using (SerialPanel panel = new SerialPanel())
            using (Tray tray = new Tray())
            {
                Item(Item(tray.Menu, "Add driver"), GlcName).PerformClick();
                tray.BuildMenu();
                Assert.Contains(tray.Menu.MenuItems.Cast<MenuItem>(), m => m.Text == GlcName);
                try
                {
                    Form dialog = OpenDialog(tray);
                    Select(dialog, "COM", SerialPanel.Port);
                    Select(dialog, "baud", "9600");

                    // Execute_Test reports its settings on standard output, so Console.Out is
                    // swapped for a StringWriter and restored in finally even if the call throws.
                    TextWriter console = Console.Out;
                    StringWriter printed = new StringWriter();
                    Console.SetOut(printed);
                    try
                    {
                        ((XmlFormInstance)dialog).Execute_Test(null, null);
                    }
                    finally
                    {
                        Console.SetOut(console);
                    }
                    Assert.Contains("Port = " + SerialPanel.Port, printed.ToString());
                    Assert.Contains("Baud = 9600", printed.ToString());

                    ((XmlFormInstance)dialog).Execute_OK(null, null);
                    // OK closes and disposes the dialog, after which HardwareManager is expected
                    // to list a display described as "GLK Driver".
                    Assert.True(dialog.IsDisposed);
                    Wait.Until(() => HardwareManager.Displays.Any(d => d.Description == "GLK Driver"), "the GLK display");

                    // Reopening shows the saved settings, so the port and baud chosen before come
                    // back selected.
                    Form again = OpenDialog(tray);
                    Assert.Equal(SerialPanel.Port, Selected(again, "COM"));
                    Assert.Equal("9600", Selected(again, "baud"));
                    again.Close();
                }
                finally
                {
                    // Removal runs in finally from a freshly built menu, so a failing check still
                    // uninstalls the driver, and its display must be gone afterwards.
                    tray.BuildMenu();
                    Item(Item(tray.Menu, GlcName), "Remove").PerformClick();
                }
                Assert.DoesNotContain(HardwareManager.Displays, d => d.Description == "GLK Driver");
            }
        }
    }
}
