/*
 * Tests StringManager's string table and form localisation, and Dispatch's state and error
 * handling. Translate saves the current table to a temp file and rewrites one translated value,
 * giving a file that StringManager.Load can read back. The localisation test has two steps. A
 * first form is localised so that its texts reach the table, the table is translated and loaded,
 * and then a fresh form is localised.
 */
using System;
using System.IO;
using System.Windows.Forms;
using LcdStudio.CoreInterfaces;
using Xunit;

namespace Tests
{
    public class CoreInterfacesTests
    {
        /// <summary>
        /// A form with a title and one button, giving Localize one form text and one control text;
        /// laterLabel is still null when Localize runs.
        /// </summary>
        class SampleForm : Form
        {
            private Button okButton = new Button();
            // A control that is made later: Localize passes it by.
            private Label laterLabel = null;

            public SampleForm()
            {
                Text = "Sample";
                okButton.Text = "OK";
                Controls.Add(okButton);
            }

            public string ButtonText { get { return okButton.Text; } }
        }

        /// <summary>
        /// Replace changes every Value attribute equal to from; the caller deletes the returned
        /// file.
        /// </summary>
        static string Translate(string from, string to)
        {
            string file = Path.GetTempFileName();
            StringManager.Save(file);
            File.WriteAllText(file, File.ReadAllText(file).Replace("Value=\"" + from + "\"", "Value=\"" + to + "\""));
            return file;
        }

        [Fact]
        public void StringTableRoundTripsThroughSaveAndLoad()
        {
            // The later assert expects GetString with a default both to return it and to put the
            // key in the table, since Save then writes it.
            Assert.Equal("Round trip", StringManager.GetString("Tests.RoundTrip", "Round trip"));
            string file = Translate("Round trip", "Aller retour");
            // The saved key is expected in lower case, although it was asked for as
            // "Tests.RoundTrip".
            Assert.Contains("<StringItem Key=\"tests.roundtrip\" Value=\"Aller retour\" />", File.ReadAllText(file));

            StringManager.Load(file);
            Assert.Equal("Aller retour", StringManager.GetString("Tests.RoundTrip"));
            File.Delete(file);
        }

        [Fact]
        public void LocalizeGathersThenAppliesFormAndControlTexts()
        {
            // Localising this first form is what puts "Sample" and "OK" in the table; without it
            // Translate would find neither value.
            using (SampleForm first = new SampleForm())
                StringManager.Localize(first);
            string file = Translate("Sample", "Exemple");
            // Translate changes only one value, so the button's text is replaced here by hand in
            // the same file.
            File.WriteAllText(file, File.ReadAllText(file).Replace("Value=\"OK\"", "Value=\"D'accord\""));
            StringManager.Load(file);
            File.Delete(file);

            using (SampleForm second = new SampleForm())
            {
                StringManager.Localize(second);
                Assert.Equal("Exemple", second.Text);
                Assert.Equal("D'accord", second.ButtonText);
            }
        }

        [Fact]
        public void DispatchHandsOnItsStateAndFinishesEvenWhenTheCallbackThrows()
        {
            object seen = null;
            Dispatch dispatch = new Dispatch(0, o => seen = o, "state");
            dispatch.SetExecuteFlag();
            Assert.Equal(DispatchState.Executing, dispatch.CurrentState);
            // The test expects the callback to get the state given to the constructor, not the
            // argument of Execute.
            dispatch.Execute("ignored");
            Assert.Equal("state", seen);
            Assert.Equal(DispatchState.Finished, dispatch.CurrentState);

            // The test expects an exception from the callback to stay inside Execute and the
            // dispatch still to end Finished.
            Dispatch failing = new Dispatch(TimeSpan.Zero, o => { throw new InvalidOperationException(); });
            failing.Execute(null);
            Assert.Equal(DispatchState.Finished, failing.CurrentState);
        }
    }
}
