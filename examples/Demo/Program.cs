using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using copyData;

namespace Demo
{
    /// <summary>
    /// The host object: the second button of demo.xml calls its method.
    /// </summary>
    public class Host
    {
        Form form;

        public Host(Form form)
        {
            this.form = form;
        }

        /// <summary>
        /// Sets the form's title.
        /// </summary>
        public void SetTitle(string title)
        {
            form.Text = title;
        }
    }

    /// <summary>
    /// The class the first button of demo.xml calls through dllName.
    /// </summary>
    public class Calculator
    {
        int sum;

        /// <summary>
        /// Adds two numbers.
        /// </summary>
        public void Add(string a, string b)
        {
            sum = int.Parse(a) + int.Parse(b);
        }

        /// <summary>
        /// Returns the sum under the key "sum".
        /// </summary>
        public Hashtable Results()
        {
            Hashtable results = new Hashtable();
            results["sum"] = sum.ToString();
            return results;
        }
    }

    static class Program
    {
        [STAThread]
        static void Main()
        {
            Form form = new Form();
            WM_XML.ReadFromXML(Path.Combine(Application.StartupPath, "demo.xml"), form, "MainForm", new Hashtable(), new Host(form));
            Application.Run(form);
        }
    }
}
