/*
 * Tests of WM_XML.ReadFromXML that write an XML section to a temporary file, read it into a fresh
 * form with a caller table (htInfo) and a logging host, then raise protected event methods by
 * reflection and check the controls, both tables and the host's call log. xUnit makes a new class
 * instance for each test, so the form, htInfo and host start fresh, while the static WM_XML.ht is
 * cleared by hand. Parallel runs are turned off, so tests that share that static table and the
 * files written beside the library run one after another.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace copyData.Tests
{
    /// <summary>
    /// The host object handed to ReadFromXML; it logs what the events call.
    /// </summary>
    public class Host
    {
        /// <summary>
        /// Calls records in order one "a+b" string per Add call, or the sender and then the event
        /// args per OnEvent call, so OnEvent adds two entries per event.
        /// </summary>
        public List<object> Calls = new List<object>();

        /// <summary>
        /// With both arguments empty or null the logged entry is just "+", which the missing-value
        /// test expects.
        /// </summary>
        public void Add(string a, string b)
        {
            Calls.Add(a + "+" + b);
        }

        public void OnEvent(object sender, EventArgs e)
        {
            Calls.Add(sender);
            Calls.Add(e);
        }
    }

    /// <summary>
    /// The class a dllName event creates from this assembly.
    /// </summary>
    public class Calc
    {
        int sum;

        /// <summary>
        /// For example, Sum("12", "5") stores 17, and Results then returns a table holding "sum" =
        /// "17".
        /// </summary>
        public void Sum(string a, string b)
        {
            sum = int.Parse(a) + int.Parse(b);
        }

        public Hashtable Results()
        {
            Hashtable results = new Hashtable();
            results["sum"] = sum.ToString();
            return results;
        }
    }

    /// <summary>
    /// A caller's control with the picture properties that ReadFromXML fills.
    /// </summary>
    public class PictureButton : Button
    {
        /// <summary>
        /// The property names match the XML element names; the pictures test checks that the Image
        /// and Icon properties are filled from file names.
        /// </summary>
        public Image BackgroundImageValue { get; set; }
        public Image PressedImageValue { get; set; }
        public Icon ButtonIcon { get; set; }
    }

    public class WM_XMLTests
    {
        Form form = new Form();
        Hashtable htInfo = new Hashtable();
        Host host = new Host();

        public WM_XMLTests()
        {
            // WM_XML.ht is static and keeps values from earlier tests, so each test starts it
            // empty.
            WM_XML.ht.Clear();
        }

        /// <summary>
        /// The section goes under &lt;Test&gt; beside an &lt;Other&gt; sibling; only "Test" is
        /// requested, so anything in other should be ignored.
        /// </summary>
        void Read(string section, string other = "")
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<Root><Other>" + other + "</Other><Test>" + section + "</Test></Root>");
            WM_XML.ReadFromXML(file, form, "Test", htInfo, host);
            File.Delete(file);
        }

        static void Fire(Control control, string method, EventArgs e)
        {
            // OnClick, OnKeyDown and OnGotFocus are protected, so they are called by reflection to
            // raise the event without showing a window.
            control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
        }

        Control Find(string name)
        {
            // The search includes nested controls, and [0] throws if no control has the name.
            return form.Controls.Find(name, true)[0];
        }

        [Fact]
        public void LayoutFindsOrCreatesControlsAndConvertsProperties()
        {
            // txtA is added before reading so the name attribute matches an existing control;
            // Assert.Same checks that it was reused rather than recreated.
            TextBox txtA = new TextBox();
            txtA.Name = "txtA";
            form.Controls.Add(txtA);
            // Maximum comes before Value: with NumericUpDown's default maximum of 100, setting
            // 250.5 would be out of range.
            Read("<TextBox name=\"txtA\"><Text>Btn</Text><TabIndex>12</TabIndex><Location>10, 20</Location>"
                + "<Size>30, 40</Size><BackColor>Yellow</BackColor><Anchor>Top, Left</Anchor></TextBox>"
                + "<NumericUpDown name=\"num\"><Name>num</Name><Maximum>500</Maximum><Value>250.5</Value><DecimalPlaces>1</DecimalPlaces></NumericUpDown>"
                + "<CheckBox name=\"chk\"><Name>chk</Name><Checked>True</Checked></CheckBox>");

            // Three controls: the existing txtA plus the newly created num and chk.
            Assert.Equal(3, form.Controls.Count);
            Assert.Same(txtA, form.Controls[0]);
            Assert.Equal("Btn", txtA.Text);
            Assert.Equal(12, txtA.TabIndex);
            Assert.Equal(new Point(10, 20), txtA.Location);
            Assert.Equal(30, txtA.Width);
            Assert.Equal(Color.Yellow, txtA.BackColor);
            Assert.Equal(AnchorStyles.Top | AnchorStyles.Left, txtA.Anchor);
            Assert.Equal(250.5m, ((NumericUpDown)form.Controls[1]).Value);
            Assert.True(((CheckBox)form.Controls[2]).Checked);
        }

        [Fact]
        public void PicturesAreLoadedFromTheLibraryFolder()
        {
            // The files are written next to the WM_XML assembly because picture names are expected
            // to be resolved against that folder.
            string folder = Path.GetDirectoryName(typeof(WM_XML).Assembly.Location);
            new Bitmap(3, 2).Save(Path.Combine(folder, "test.png"), ImageFormat.Png);
            using (FileStream icon = File.Create(Path.Combine(folder, "test.ico")))
            {
                SystemIcons.Application.Save(icon);
            }
            PictureButton btn = new PictureButton();
            btn.Name = "btn";
            form.Controls.Add(btn);
            Read("<Button name=\"btn\"><Image>test.png</Image><BackgroundImageValue>test.png</BackgroundImageValue>"
                + "<PressedImageValue>test.png</PressedImageValue><ButtonIcon>test.ico</ButtonIcon></Button>");

            Assert.Equal(new Size(3, 2), btn.Image.Size);
            Assert.Equal(new Size(3, 2), btn.BackgroundImageValue.Size);
            Assert.Equal(new Size(3, 2), btn.PressedImageValue.Size);
            Assert.Equal(SystemIcons.Application.Size, btn.ButtonIcon.Size);

            MemoryStream png = new MemoryStream();
            new Bitmap(5, 4).Save(png, ImageFormat.Png);
            Assert.Equal(new Size(5, 4), WM_XML.byteArrayToImage(png.ToArray()).Size);
        }

        [Fact]
        public void DataGridStyleReplacesTheTableStyles()
        {
            DataGrid grid = new DataGrid();
            grid.Name = "grid";
            // A style is added first so that Assert.Single shows DataGridStyle replaces the styles
            // instead of appending one.
            grid.TableStyles.Add(new DataGridTableStyle());
            form.Controls.Add(grid);
            Read("<DataGrid name=\"grid\"><DataGridStyle MappingName=\"Orders\">"
                + "<Column MappingName=\"Id\" HeaderText=\"Nr\" Width=\"40\"/><Column MappingName=\"Sum\" HeaderText=\"Kwota\" Width=\"80\"/>"
                + "</DataGridStyle></DataGrid>");

            Assert.Single(grid.TableStyles);
            DataGridTableStyle style = grid.TableStyles[0];
            Assert.Equal("Orders", style.MappingName);
            Assert.Equal(2, style.GridColumnStyles.Count);
            DataGridTextBoxColumn column = (DataGridTextBoxColumn)style.GridColumnStyles[1];
            Assert.Equal("Sum", column.MappingName);
            Assert.Equal("Kwota", column.HeaderText);
            Assert.Equal(80, column.Width);
        }

        [Fact]
        public void ClickCallsTheHostWithTheValuesCurrentAtEachEvent()
        {
            htInfo["b"] = "30";
            // The static table holds a different "b", so the expected "12+30" shows that ht:_b
            // reads the caller's htInfo and contr:_txtA prop:_Text reads txtA's Text.
            WM_XML.ht["b"] = "wrong table";
            Read("<TextBox name=\"txtA\"><Name>txtA</Name><Text>12</Text></TextBox>"
                + "<Button name=\"btnHost\"><Name>btnHost</Name><EventClick functionName=\"Add\" parameterCount=\"2\" parameter1=\"contr:_txtA prop:_Text\" parameter2=\"ht:_b\"/></Button>"
                + "<Button name=\"btnWrongCount\"><Name>btnWrongCount</Name><EventClick functionName=\"Add\" parameterCount=\"1\" parameter1=\"x\"/></Button>"
                + "<Button name=\"btnMissing\"><Name>btnMissing</Name><EventClick functionName=\"Add\" parameterCount=\"2\" parameter1=\"ht:_missing\"/></Button>");

            Fire(Find("btnHost"), "OnClick", EventArgs.Empty);
            // The values change between clicks and the second call logs "99+31", so parameters are
            // read when the event fires, not when the XML is loaded.
            Find("txtA").Text = "99";
            htInfo["b"] = "31";
            Fire(Find("btnHost"), "OnClick", EventArgs.Empty);
            // parameterCount 1 does not match Add's two parameters and nothing is logged;
            // btnMissing's unknown key and absent parameter2 reach Add empty, logging "+".
            Fire(Find("btnWrongCount"), "OnClick", EventArgs.Empty);
            Fire(Find("btnMissing"), "OnClick", EventArgs.Empty);

            Assert.Equal(new object[] { "12+30", "99+31", "+" }, host.Calls);
        }

        [Fact]
        public void ClickCallsAnotherAssemblyAndCopiesReturnedValuesBack()
        {
            // Shared attributes: create copyData.Tests.Calc from the WM_XML.Tests assembly, call
            // Sum, then call Results and copy its retValue1 key into target1.
            string dll = "dllName=\"WM_XML.Tests\" className=\"copyData.Tests.Calc\" functionName=\"Sum\" backFunctionName=\"Results\" parameterCount=\"2\" ";
            Panel pnlMain = new Panel();
            pnlMain.Name = "pnlMain";
            form.Controls.Add(pnlMain);
            // This preset 1000 is not what btnNext gets: its expected 26 is 25 + 1, the result
            // btnDll produced just before.
            htInfo["btnDll_sum"] = "1000";
            Read("<TextBox name=\"txtA\"><Name>txtA</Name><Text>12</Text></TextBox>"
                + "<TextBox name=\"txtSum\"><Name>txtSum</Name></TextBox>"
                + "<TextBox name=\"txtOut\" parent=\"pnlMain\"><Name>txtOut</Name></TextBox>"
                + "<Button name=\"btnDll\"><Name>btnDll</Name><EventClick " + dll + "parameter1=\"contr:_txtA prop:_Text\" parameter2=\"5\" retValue1=\"sum\" target1=\"txtSum\"/></Button>"
                + "<Button name=\"btnNext\"><Name>btnNext</Name><EventClick " + dll + "parameter1=\"ht:_btnDll_sum\" parameter2=\"1\" retValue1=\"sum\" target1=\"pnlMain.txtOut\"/></Button>");

            // 12 + 5 = 17 goes to txtSum, to htInfo under the plain key "sum" and to the static
            // table under "btnDll_sum" (button name, underscore, key).
            Fire(Find("btnDll"), "OnClick", EventArgs.Empty);
            Assert.Equal("17", Find("txtSum").Text);
            Assert.Equal("17", htInfo["sum"]);
            Assert.Equal("17", WM_XML.ht["btnDll_sum"]);

            Find("txtA").Text = "20";
            Fire(Find("btnDll"), "OnClick", EventArgs.Empty);
            Fire(Find("btnNext"), "OnClick", EventArgs.Empty);
            Assert.Equal("25", Find("txtSum").Text);
            // The dotted target pnlMain.txtOut names a child of the panel, so the control nested
            // there gets the value.
            Assert.Equal("26", pnlMain.Controls["txtOut"].Text);
            Assert.Equal("26", htInfo["sum"]);
        }

        [Fact]
        public void KeyDownAndTextChangedPassSenderAndArgsWhenNoParametersAreGiven()
        {
            // Neither event gives parameterCount, so OnEvent is called with the sender and the
            // event args.
            Read("<TextBox name=\"txtKey\"><Name>txtKey</Name><EventKeyDown functionName=\"OnEvent\"/></TextBox>"
                + "<TextBox name=\"txtText\"><Name>txtText</Name><EventTextChanged functionName=\"OnEvent\"/></TextBox>");
            KeyEventArgs keys = new KeyEventArgs(Keys.A);

            Fire(Find("txtKey"), "OnKeyDown", keys);
            // Setting Text raises TextChanged directly, without reflection.
            Find("txtText").Text = "x";

            // Two events with two entries each make four.
            Assert.Equal(4, host.Calls.Count);
            Assert.Same(Find("txtKey"), host.Calls[0]);
            Assert.Same(keys, host.Calls[1]);
            Assert.Same(Find("txtText"), host.Calls[2]);
        }

        [Fact]
        public void GotFocusSelectsAllTextOfATextBox()
        {
            Read("<TextBox name=\"txtF\"><Name>txtF</Name><Text>hello</Text><EventGotFocus/></TextBox>");
            TextBox txtF = (TextBox)Find("txtF");
            // The selection is cleared first so that a length of 5 proves GotFocus selected all of
            // "hello".
            txtF.Select(1, 0);

            Fire(txtF, "OnGotFocus", EventArgs.Empty);

            Assert.Equal(5, txtF.SelectionLength);
        }

        [Fact]
        public void SetDisplyDetailsSetsAPropertyByName()
        {
            Button btn = new Button();

            // The string "42" is converted to Width's int type before it is set.
            WM_XML.SetDisplyDetails(btn, "Width", "42");

            Assert.Equal(42, btn.Width);
        }

        [Fact]
        public void OnlyTheNamedSectionIsReadAndAParentHoldsItsChild()
        {
            Panel pnl = new Panel();
            pnl.Name = "pnl";
            form.Controls.Add(pnl);
            // lbl's parent attribute places it inside pnl, and the label in the other section must
            // not be created, so the form holds only pnl.
            Read("<Label name=\"lbl\" parent=\"pnl\"><Name>lbl</Name><Text>in panel</Text></Label>",
                "<Label name=\"other\"><Name>other</Name></Label>");

            Assert.Single(form.Controls);
            Assert.Equal("in panel", pnl.Controls["lbl"].Text);
        }
    }
}
