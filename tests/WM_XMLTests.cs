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
        public List<object> Calls = new List<object>();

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

        public void Sum(string a, string b)
        {
            sum = int.Parse(a) + int.Parse(b);
        }

        public Hashtable Results()
        {
            Hashtable results = new Hashtable();
            results["sum"] = sum;
            return results;
        }
    }

    /// <summary>
    /// A caller's control with the picture properties that ReadFromXML fills.
    /// </summary>
    public class PictureButton : Button
    {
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
            WM_XML.ht.Clear();
        }

        void Read(string section, string other = "")
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<Root><Other>" + other + "</Other><Test>" + section + "</Test></Root>");
            WM_XML.ReadFromXML(file, form, "Test", htInfo, host);
            File.Delete(file);
        }

        static void Fire(Control control, string method, EventArgs e)
        {
            control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
        }

        Control Find(string name)
        {
            return form.Controls.Find(name, true)[0];
        }

        [Fact]
        public void LayoutFindsOrCreatesControlsAndConvertsProperties()
        {
            TextBox txtA = new TextBox();
            txtA.Name = "txtA";
            form.Controls.Add(txtA);
            Read("<TextBox name=\"txtA\"><Text>Btn</Text><TabIndex>12</TabIndex><Location>10, 20</Location>"
                + "<Size>30, 40</Size><BackColor>Yellow</BackColor><Anchor>Top, Left</Anchor></TextBox>"
                + "<NumericUpDown name=\"num\"><Name>num</Name><Maximum>500</Maximum><Value>250.5</Value><DecimalPlaces>1</DecimalPlaces></NumericUpDown>"
                + "<CheckBox name=\"chk\"><Name>chk</Name><Checked>True</Checked></CheckBox>");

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
    }
}
