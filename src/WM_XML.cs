using System;
using System.Collections.Generic;
using System.Resources;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Collections;

namespace copyData
{
    /// <summary>
    /// Apart from the constructors and fileName, every member is static, so all loaded controls
    /// share one host, one target object and one pair of tables.
    /// </summary>
    public class WM_XML
    {
        /// <summary>
        /// Klucz (nazwa kontrolki + nazwa parametru) i wartosc Hashtable przechowujaca informacje o parametrach
        /// zdarzen kontrolek
        /// </summary>
        public static Hashtable ht = new Hashtable();
        /// <summary>
        /// Hashtable przechowujaca wartosci zwracane przez funkcje wywolywane w dll
        /// </summary>
        public static Hashtable htInfoXML = new Hashtable();

        /// <summary>
        /// Name of the root child element whose children are read; set on each ReadFromXML call.
        /// </summary>
        static string className="";
        static int width = 0;
        static int height = 0;

        private string fileName;

        /// <summary>
        /// Host control of the last ReadFromXML call. Lookups for "contr:_" arguments and result
        /// targets search its direct children, and the dotted target form goes one level further
        /// down.
        /// </summary>
        static Control serializeCtr;
        /// <summary>
        /// Object whose public methods are called for controls that have no _dllName in ht; it has
        /// to be set before such an event fires, because the handlers call its GetType without a
        /// null check.
        /// </summary>
        static object headClass;   

        /// <summary>
        /// Reads and writes the same field as setClass and the Class argument of ReadFromXML;
        /// whichever ran last decides the target for every control.
        /// </summary>
        public static object HeadClass
        {
          get { return headClass; }
          set {headClass = value; }
        }

 

        public WM_XML()
        {
        }
        /// <param name="fileName">Plik z XML nazwa</param>
        public WM_XML(string fileName, string className)
        {
            this.fileName = fileName;
        }

        /// <summary>
        /// Ustawia Klase na ktorej ma bezposrednio wykonac funkcje gdy podano tylko functionName i nie podano className,dllName
        /// </summary>
        /// <param name="Class">klasa docelowa</param>
        public static void setClass(object Class)
        {
           headClass=Class;
        }

        /// <summary>
        /// Ustawia Hashtable pamietajaca wartosci
        /// </summary>
        public static void setHashTable(Hashtable htInfo)
        {
            // The caller's table is kept by reference, so later results are written into it and
            // the caller sees them without another call.
            htInfoXML = htInfo;
        }

        /// <summary> 
        /// Funckja sluzaca do odczytywania kontrolki z pliku xml
        /// </summary> 
        public static void ReadFromXML(string fileName, Control serializeControl, string cN, Hashtable htInfo, object Class)
        {
            // These fields are assigned before the file is opened, so even when loading throws,
            // the handlers of earlier controls already point at the new host, target and tables.
            headClass = Class;
            htInfoXML = htInfo;
            className = cN;
            serializeCtr = serializeControl;

            // The reader is closed after loading, also when it throws. A missing or malformed file
            // throws here before any control changes.
            XmlTextReader txtReader = new XmlTextReader(fileName);
            // Dropping whitespace nodes keeps the indentation between elements out of the
            // FirstChild/NextSibling walks below.
            txtReader.WhitespaceHandling = WhitespaceHandling.None;

            XmlDocument xmlDocument = new XmlDocument();
            try
            {
                xmlDocument.Load(txtReader);
            }
            finally
            {
                txtReader.Close();
            }

            XmlNode root = xmlDocument.DocumentElement;

            // Only root children that have children and whose name equals className are read; the
            // rest are skipped. Example: with root <Forms><Login>…</Login><Main>…</Main></Forms>
            // and cN "Main", only the elements under Main are applied.
            if (root.HasChildNodes)
            {
                for (XmlNode rnc = root.FirstChild; rnc != null; rnc = rnc.NextSibling)
                {
                    XmlNode xp, xp1;

                    String s = rnc.Name;

                    if (rnc.HasChildNodes)
                    {
                        if (s == className)
                        {
                            // Each child element stands for one control, and its element name is
                            // the type passed to Create when no control with that name exists yet.
                            for (xp = rnc.FirstChild; xp != null; xp = xp.NextSibling)
                            {
                                s = xp.Name;

                                // ctr is set only through a "name" attribute, so every control
                                // element needs one; its property and event children are applied
                                // to whatever ctr holds when they are reached.
                                Control ctr = null;

                                if (xp.NodeType == XmlNodeType.Element)
                                {
                                    XmlNamedNodeMap atrybuty = xp.Attributes;

                                    foreach (XmlNode attr in atrybuty)
                                    {
                                        if (attr.Name == "name")
                                        {
                                            // With a "parent" attribute naming a direct child of
                                            // the host, the control is searched among that child's
                                            // children and created there when missing. Example:
                                            // name="btnOk" parent="panel1", with panel1 at index 2
                                            // of the host and no btnOk inside it, creates a Button
                                            // (for element name Button) inside panel1. If the
                                            // parent is not among the host's children, parentFound
                                            // stays false and the lookup falls back to the host
                                            // level.
                                            bool parentFound = false;
                                            foreach (XmlNode attr1 in atrybuty)
                                            {
                                                if (attr1.Name == "parent")
                                                {
                                                    String name = attr.Value;
                                                    String parent_name = attr1.Value;

                                                    int i = getControlIndex(serializeControl, parent_name);
                                                    if (i > -1)
                                                    {
                                                        int j = getControlIndex(serializeControl.Controls[i], name);
                                                        if (j > -1)
                                                        {
                                                            // An existing control is reused, so reading a file
                                                            // onto a form that is already built only updates
                                                            // properties and adds handlers.
                                                            ctr = serializeCtr.Controls[i].Controls[j];
                                                            parentFound = true;
                                                        }
                                                        else
                                                        {
                                                            // Create does not set Name, so a new control gets
                                                            // its Name only from a Name child element; since
                                                            // Event children key ht by ctr.Name at the moment
                                                            // they are read, that Name element has to come
                                                            // before them.
                                                            ctr = Create(xp.Name, serializeCtr.Controls[i]);
                                                            parentFound = true;
                                                        }
                                                    }
                                                }

                                            }
                                            if (!parentFound)
                                            {
                                                String name = attr.Value;


                                                // Without a usable parent the control is looked up
                                                // among the host's direct children and, when
                                                // missing, created and added to the host itself.
                                                int i = getControlIndex(serializeControl, name);
                                                if (i > -1) ctr = serializeCtr.Controls[i];
                                                else ctr = Create(xp.Name, serializeCtr);
                                            }

                                        }
                                    }


                                    // Child elements are applied in document order, each to the
                                    // current control: names containing "Event" bind calls, names
                                    // containing "DataGridStyle" rebuild grid styles, and all
                                    // other names are taken as property names.
                                    if (xp.HasChildNodes)
                                    {

                                        for (xp1 = xp.FirstChild; xp1 != null; xp1 = xp1.NextSibling)
                                        {

                                            s = xp1.Name;

                                            // InnerXml is the raw inner markup, so entity escapes
                                            // stay escaped; text written as "a &amp; b" reaches
                                            // the property as "a &amp; b", not "a & b".
                                            string value = xp1.InnerXml;

                                            // The match is a substring test, so "ClickEvent",
                                            // "EventClick" and "OnEventX" all enter this branch.
                                            if (s.IndexOf("Event") > -1)
                                            {
                                                if (xp1.NodeType == XmlNodeType.Element)
                                                {
                                                    XmlNamedNodeMap atrybutyEvent = xp1.Attributes;
                                                    // A new result map and parameter array are stored
                                                    // for each Event element, so when one control has
                                                    // several Event elements the last one decides
                                                    // _retValTar and _parameters, while _dllName and the
                                                    // other names are overwritten only by elements that
                                                    // carry them. All attached handlers of that control
                                                    // then share these settings.
                                                    Hashtable htRetValTar = new Hashtable();
                                                    string retValue = null;
                                                    string target = null;

                                                    object[] parameters = null;
                                                    int i = 0;
                                                    // Attributes are read in document order and matched
                                                    // by substring, so retValue1/target1 and
                                                    // retValue2/target2 each form a pair once both
                                                    // halves are seen. Example: retValue1="sum"
                                                    // target1="txtSum" adds "sum"→"txtSum". A second
                                                    // pair with the same retValue value makes
                                                    // Hashtable.Add throw ArgumentException.
                                                    foreach (XmlNode attr in atrybutyEvent)
                                                    {

                                                        if (attr.Name == "dllName")
                                                        {
                                                            // The presence of _dllName decides the path at event
                                                            // time: with it the handler loads an assembly and
                                                            // creates an instance, without it the handler calls
                                                            // headClass.
                                                            ht[ctr.Name + "_dllName"] = attr.Value;
                                                        }
                                                        if (attr.Name == "className") ht[ctr.Name + "_className"] = attr.Value;
                                                        if (attr.Name == "functionName") ht[ctr.Name + "_functionName"] = attr.Value;
                                                        if (attr.Name == "backFunctionName") ht[ctr.Name + "_backFunctionName"] = attr.Value;
                                                        
                                                        if (attr.Name.IndexOf("retValue") >= 0) retValue = attr.Value;
                                                        if (attr.Name.IndexOf("target") >= 0) target = attr.Value;

                                                        if (retValue != null && target != null)
                                                        {
                                                            htRetValTar.Add(retValue, target);
                                                            target = null;
                                                            retValue = null;
                                                        }

                                                        // parameterCount has to precede the parameter
                                                        // attributes, since a parameter seen while
                                                        // parameters is still null is dropped. Example:
                                                        // parameterCount="2" parameter1="ht:_x"
                                                        // parameter2="contr:_txtA prop:_Text" stores
                                                        // {"ht:_x", "contr:_txtA prop:_Text"}. A non-numeric
                                                        // count makes Convert.ToInt32 throw FormatException,
                                                        // and more parameter attributes than the count throw
                                                        // IndexOutOfRangeException.
                                                        if (attr.Name.IndexOf("parameterCount") >= 0)
                                                        {
                                                            parameters = new Object[Convert.ToInt32(attr.Value)];
                                                        }

                                                        // "parameterCount" also contains "parameter", which
                                                        // is why it is excluded here by its full name.
                                                        if (attr.Name.IndexOf("parameter") >= 0 && attr.Name != "parameterCount")
                                                        {
                                                            if (parameters != null)
                                                            {
                                                                parameters[i] = attr.Value;
                                                                i++;
                                                            }
                                                        }
                                                    }
                                                    // Stored even when empty or null; a null _parameters
                                                    // tells the handlers that no argument list was
                                                    // given.
                                                    ht[ctr.Name + "_retValTar"] = htRetValTar;
                                                    ht[ctr.Name + "_parameters"] = parameters;

                                                }

                                                // IndexOf must be greater than zero, so the event
                                                // word may not start the element name: "EventClick"
                                                // attaches first_Click, while "ClickEvent" attaches
                                                // nothing. Any name containing the word matches, so
                                                // "EventDoubleClick" also attaches first_Click.
                                                // Reading the same file again onto existing controls
                                                // attaches each handler once more, and the call then
                                                // runs once per attachment.
                                                if (s.IndexOf("Click") > 0)
                                                {
                                                    ctr.Click += first_Click;
                                                }
                                                if (s.IndexOf("KeyDown") > 0)
                                                {
                                                    ctr.KeyDown += first_KeyDown;
                                                }
                                                if (s.IndexOf("GotFocus") > 0)
                                                {
                                                    ctr.GotFocus += first_GotFocus;
                                                }
                                                if (s.IndexOf("TextChanged") > 0)
                                                {
                                                    ctr.TextChanged += first_TextChanged;
                                                }
                                               

                                            }
                                            else if (s.IndexOf("DataGridStyle") > -1)
                                            {
                                                // The style is built from scratch for each
                                                // DataGridStyle element, and the control must be a
                                                // DataGrid, since the casts below throw
                                                // InvalidCastException otherwise.
                                                System.Windows.Forms.DataGridTableStyle dgTableStyle = new System.Windows.Forms.DataGridTableStyle();
                                                if (xp1.NodeType == XmlNodeType.Element)
                                                {
                                                    XmlNamedNodeMap atrybutyDataGridStyle = xp1.Attributes;

                                                    foreach (XmlNode attr in atrybutyDataGridStyle)
                                                    {

                                                        if (attr.Name == "MappingName")
                                                        {
                                                            dgTableStyle.MappingName = attr.Value;
                                                        }
                                                    }
                                                }
                                                // Only children whose name contains "Column" become
                                                // text box columns; of their attributes MappingName,
                                                // HeaderText and Width are read, Width through
                                                // Convert.ToInt32.
                                                if (xp1.HasChildNodes)
                                                {
                                                    XmlNode xp2 = xp1.FirstChild;
                                                    while (xp2 != null)
                                                    {
                                                        string sColumn = xp2.Name;

                                                        if (sColumn.IndexOf("Column") > -1)
                                                        {
                                                            System.Windows.Forms.DataGridTextBoxColumn dgTextBoxCol = new System.Windows.Forms.DataGridTextBoxColumn();
                                                            dgTextBoxCol.Format = "";
                                                            dgTextBoxCol.FormatInfo = null;


                                                            if (xp2.NodeType == XmlNodeType.Element)
                                                            {
                                                                XmlNamedNodeMap atrybutyDataGridStyle = xp2.Attributes;

                                                                foreach (XmlNode attr in atrybutyDataGridStyle)
                                                                {

                                                                    if (attr.Name == "MappingName") dgTextBoxCol.MappingName = attr.Value;
                                                                    if (attr.Name == "HeaderText") dgTextBoxCol.HeaderText = attr.Value;
                                                                    if (attr.Name == "Width") dgTextBoxCol.Width = Convert.ToInt32(attr.Value);

                                                                }
                                                            }
                                                            // Columns are added in document order; once all are
                                                            // added, the grid's existing table styles are
                                                            // cleared and this one becomes its only style.
                                                            dgTableStyle.GridColumnStyles.Add(dgTextBoxCol);
                                                        }
                                                        xp2 = xp2.NextSibling;
                                                    }
                                                }
                                                ((DataGrid)ctr).TableStyles.Clear();
                                                ((DataGrid)ctr).TableStyles.Add(dgTableStyle);
                                            }
                                            else
                                            {
                                            // The image and icon names are exact, case-sensitive
                                            // matches; each value is a file name relative to the
                                            // assembly folder, and the loaded object is handed to
                                            // SetDisplyDetails under the same name.
                                            if (s == "BackgroundImageValue")
                                            {
                                                // Image paths are relative to the folder of the
                                                // executing assembly. The file is converted through
                                                // an HBITMAP, so the resulting Image is not tied to
                                                // the file, and the Bitmap is disposed.
                                                String PathFileBitmap = System.IO.Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName), value);
                                                Bitmap bitmap = new Bitmap(PathFileBitmap);
                                                Image image = Image.FromHbitmap(bitmap.GetHbitmap());
                                                bitmap.Dispose();
                                                // SetDisplyDetails assigns only when the control has
                                                // a public property with exactly this name; for
                                                // other controls the file is still loaded and then
                                                // nothing is set.
                                                SetDisplyDetails(ctr, s, image);
                                            }
                                            else if (s == "PressedImageValue")
                                            {
                                                String PathFileBitmap = System.IO.Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName), value);
                                                Bitmap bitmap = new Bitmap(PathFileBitmap);
                                                Image image = Image.FromHbitmap(bitmap.GetHbitmap());
                                                bitmap.Dispose();
                                                SetDisplyDetails(ctr, s, image);
                                            }
                                            else if (s == "Image")
                                            {
                                                String PathFileBitmap = System.IO.Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName), value);
                                                Bitmap bitmap = new Bitmap(PathFileBitmap);
                                                Image image = Image.FromHbitmap(bitmap.GetHbitmap());
                                                bitmap.Dispose();
                                                SetDisplyDetails(ctr, s, image);
                                            }
                                            else if (s == "ButtonIcon")
                                            {
                                                // The icon is read from the assembly folder. The
                                                // stream is closed after the property is set, also
                                                // when the icon cannot be read.
                                                FileStream FileImg = new FileStream(System.IO.Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName), value), FileMode.Open);
                                                try
                                                {
                                                    Icon img = new Icon(FileImg);
                                                    SetDisplyDetails(ctr, s, img);
                                                }
                                                finally
                                                {
                                                    FileImg.Close();
                                                }
                                            }
                                            else
                                            {
                                                // Any other element name is taken as a property name
                                                // and the raw text as its value. Example:
                                                // <Text>OK</Text> passes "OK" through
                                                // TypeDecoder.GetArg into Text, and an element
                                                // naming no property is ignored. When a TextChanged
                                                // Event element came earlier, setting Text here
                                                // already fires first_TextChanged during loading.
                                                SetDisplyDetails(ctr, s, value);
                                            }
                                            }
                                        }
                                    }


                                }
                            }
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Attached for any control whose Event element name contains "GotFocus" after its first
        /// character; it ignores the stored call settings. The exact type test means a class
        /// derived from TextBox does not get its text selected.
        /// </summary>
        static void first_GotFocus(object sender, EventArgs e)
        {
            if (sender.GetType() == typeof(TextBox))
            {
                ((TextBox)sender).SelectAll();
            }
        }


        /// <summary>
        /// Reads the sender's settings from ht on every click. With _dllName the assembly is loaded
        /// by name, a fresh instance of _className is created and each public method named
        /// _functionName is called, followed by PobierzWartosciZwracane; without _dllName the
        /// public method of that name on headClass is called and no results are read back.
        /// </summary>
        static void first_Click(object sender, EventArgs e)
        {
            if (ht[((Control)sender).Name + "_dllName"] != null)
            {
                // Assembly.Load takes an assembly name such as "MyLib", not a file path; an
                // unknown name throws FileNotFoundException.
                Assembly assembly = Assembly.Load(ht[((Control)sender).Name + "_dllName"].ToString());
                if (ht[((Control)sender).Name + "_className"] != null)
                {
                    // A class name unknown to the assembly gives null here, and
                    // Activator.CreateInstance then throws ArgumentNullException.
                    Type t = assembly.GetType(ht[((Control)sender).Name + "_className"].ToString());
                    // A new instance per click means instance fields do not carry over between
                    // clicks; the same instance is passed to PobierzWartosciZwracane, which is how
                    // the result method sees what the called method left behind.
                    object obj = Activator.CreateInstance(t);

                    MethodInfo[] methods = t.GetMethods();

                    if (ht[((Control)sender).Name + "_functionName"] != null)
                    {
                        // Every public method with a matching name is tried, so overloads each get
                        // their own chance, and only those whose parameter list fits the stored
                        // settings are invoked.
                        foreach (MethodInfo method in methods)
                        {
                            if (method.Name == ht[((Control)sender).Name + "_functionName"].ToString())
                            {
                                ParameterInfo[] methodParameters = method.GetParameters();

                                // The argument-free call happens only when the method takes no
                                // parameters and no parameterCount was given; a method with
                                // parameters is called only with a stored list of exactly matching
                                // length, otherwise it is passed over without a message.
                                if (methodParameters.Length == 0 && ht[((Control)sender).Name + "_parameters"] == null)
                                {
                                    method.Invoke(obj, new object[0]);
                                    PobierzWartosciZwracane(methods, obj, sender);

                                }
                                else
                                {
                                    if (ht[((Control)sender).Name + "_parameters"] != null)
                                    {
                                        object[] parameters = (Object[])((Object[])ht[((Control)sender).Name + "_parameters"]).Clone();
                                        if (parameters != null)
                                        {
                                            if (methodParameters.Length != parameters.Length)
                                            {
                                            }
                                            else
                                            {
                                                // Arguments stay strings unless a placeholder
                                                // replaces them, and MethodInfo.Invoke does not
                                                // convert strings, so a target method with an int
                                                // parameter given "5" throws ArgumentException. Both
                                                // tests run in turn, so a value read through "ht:_"
                                                // that itself contains "contr:_" is resolved again.
                                                for (int i = 0; i < parameters.Length; i++)
                                                {
                                                    // A parameter of the form "ht:_key" is replaced by
                                                    // the value stored under "key" in ht, the same table
                                                    // that holds event settings and returned values
                                                    // keyed "Name_key" of the sender. Here ht is read,
                                                    // while the headClass branch reads htInfoXML instead.
                                                    if (Convert.ToString(parameters[i]).IndexOf("ht:_") >= 0)
                                                    {
                                                        parameters[i] = ht[parameters[i].ToString().Replace("ht:_", "")];
                                                    }
                                                    if (Convert.ToString(parameters[i]).IndexOf("contr:_") >= 0)
                                                    {
                                                        // The form is "contr:_NAME prop:_PROP". Example:
                                                        // "contr:_txtLogin prop:_Text" has its first space
                                                        // at index 15, so Remove keeps "contr:_txtLogin" and
                                                        // Replace leaves "txtLogin"; "prop:_" starts at 16,
                                                        // so the second expression yields "Text" and the
                                                        // argument becomes txtLogin.Text. Only direct
                                                        // children of the host are searched; a missing
                                                        // space, a missing "prop:_" or an unknown name makes
                                                        // Remove or the indexer throw.
                                                        int j = getControlIndex(serializeCtr, parameters[i].ToString().Remove(parameters[i].ToString().IndexOf(" "), parameters[i].ToString().Length - parameters[i].ToString().IndexOf(" ")).Replace("contr:_", ""));
                                                        // The resolved value goes into a copy of the array
                                                        // stored in ht, so every event resolves it anew.
                                                        parameters[i] = GetPropertyValue(parameters[i].ToString().Remove(0, parameters[i].ToString().IndexOf("prop:_")).Replace("prop:_", ""), serializeCtr.Controls[j]);

                                                    }
                                                }
                                                // The method's return value is discarded; results
                                                // reach the form only through the backFunctionName
                                                // call that follows.
                                                method.Invoke(obj, parameters);
                                                PobierzWartosciZwracane(methods, obj, sender);
                                            }
                                        }
                                        else
                                        {
                                        }
                                    }
                                }


                            }
                        }
                    }
                    else MessageBox.Show("Nie podano nazwy funkcji - parametr: functionName");

                }
                else MessageBox.Show("Nie podano nazwy klasy - parametr: className");



            }
            else
            {
                if (ht[((Control)sender).Name + "_functionName"] != null)
                {
                    // headClass was set by ReadFromXML, setClass or HeadClass; only its runtime
                    // type is used for the lookup, so the method must be public on that type.
                    Type t = headClass.GetType();

                    // GetMethod by name alone throws AmbiguousMatchException when the type has
                    // public overloads of that name, and returns null when there is none, which
                    // leads to the message below.
                    MethodInfo method = t.GetMethod(ht[((Control)sender).Name + "_functionName"].ToString());
                    if (method != null)
                    {
                        ParameterInfo[] methodParameters = method.GetParameters();

                        if (methodParameters.Length == 0 && ht[((Control)sender).Name + "_parameters"] == null)
                        {
                            method.Invoke(headClass, new object[0]);
                        }
                        else
                        {
                            if (ht[((Control)sender).Name + "_parameters"] != null)
                            {
                                object[] parameters = (Object[])((Object[])ht[((Control)sender).Name + "_parameters"]).Clone();
                                if (parameters != null)
                                {
                                    if (methodParameters.Length != parameters.Length)
                                    {
                                    }
                                    else
                                    {
                                        for (int i = 0; i < parameters.Length; i++)
                                        {
                                            if (Convert.ToString(parameters[i]).IndexOf("ht:_") >= 0)
                                            {
                                                parameters[i] = htInfoXML[parameters[i].ToString().Replace("ht:_", "")];
                                            }
                                            if (Convert.ToString(parameters[i]).IndexOf("contr:_") >= 0)
                                            {
                                                int j = getControlIndex(serializeCtr, parameters[i].ToString().Remove(parameters[i].ToString().IndexOf(" "), parameters[i].ToString().Length - parameters[i].ToString().IndexOf(" ")).Replace("contr:_", ""));
                                                parameters[i] = GetPropertyValue(parameters[i].ToString().Remove(0, parameters[i].ToString().IndexOf("prop:_")).Replace("prop:_", ""), serializeCtr.Controls[j]);

                                            }
                                        }
                                        method.Invoke(headClass, parameters);
                                    }
                                }
                                else
                                {
                                }
                            }
                        }
                    }
                    else MessageBox.Show("Brak funkcji o takiej nazwie");
                }
                else MessageBox.Show("Nie podano nazwy funkcji - parametr: functionName");

            }
        }

        /// <summary>
        /// Calls the method named by the control's backFunctionName on the same instance. It
        /// expects a Hashtable of results with string keys. Every result is copied into htInfoXML,
        /// added or overwritten. Results listed in the control's retValue/target pairs are also
        /// written to the Text of the target control and into ht under "Name_key" of the sender.
        /// </summary>
        static void PobierzWartosciZwracane(MethodInfo[] methods, object obj, object sender)
        {

            // The backFunctionName test runs inside the loop, so the result method is called once
            // for each public method carrying that name; without a backFunctionName setting the
            // loop does nothing.
            foreach (MethodInfo method in methods)
            {
                //pobieranie wartosci z funkcji ze zwracaniem
                if (ht[((Control)sender).Name + "_backFunctionName"] != null)
                {
                    if (method.Name == ht[((Control)sender).Name + "_backFunctionName"].ToString())
                    {
                        // The result method is invoked without arguments, so it must take none,
                        // and it must return a Hashtable: another type throws InvalidCastException
                        // at the cast, and null throws once its Keys are read.
                        Hashtable htReturned = (Hashtable)method.Invoke(obj, new object[0]);
                        // The control needs an Event element, so that _retValTar was stored during
                        // reading. Otherwise htRetValTar is null and reading its keys throws.
                        Hashtable htRetValTar = (Hashtable)ht[((Control)sender).Name + "_retValTar"];

                        ICollection ic = htRetValTar.Keys;

                        IEnumerator ie = ic.GetEnumerator();

                        ICollection kol = htReturned.Keys;

                        IEnumerator i = kol.GetEnumerator();

                        while (i.MoveNext())
                        {
                            string key = (string)i.Current;

                            // A key already present is overwritten, even when its value is null;
                            // any other key is added.
                            if (htInfoXML.ContainsKey(key)) htInfoXML[key] = htReturned[key];
                            else htInfoXML.Add(key, htReturned[key]);
                        }


                        // Only result keys listed in the control's retValue/target pairs reach
                        // controls, and only when both the returned value and the target name are
                        // non-null.
                        while (ie.MoveNext())
                        {
                            string key = (string)ie.Current;
                            if (htReturned[key] != null && htRetValTar[key] != null)
                            {
                                // A target with a dot after its first character is read as
                                // "parent.child". Example: "panel1.txtSum" has its dot at index 6,
                                // so parentName is "panel1" and ctrName is "txtSum". A leading
                                // dot, as in ".txtSum", falls to the plain branch and is looked up
                                // by that full name.
                                if (htRetValTar[key].ToString().IndexOf(".") > 0)
                                {
                                    string parentName = htRetValTar[key].ToString().Remove(htRetValTar[key].ToString().IndexOf("."), htRetValTar[key].ToString().Length - htRetValTar[key].ToString().IndexOf("."));
                                    string ctrName = htRetValTar[key].ToString().Remove(0, htRetValTar[key].ToString().IndexOf(".") + 1);

                                    // The value's ToString goes to the child's Text. In this
                                    // dotted form ht receives the value once the parent is found,
                                    // even when the child is not; in the plain form below only a
                                    // found control leads to the ht write.
                                    int k = getControlIndex(serializeCtr, parentName);
                                    if (k > -1)
                                    {
                                        int j = getControlIndex(serializeCtr.Controls[k], ctrName);
                                        if (j > -1) SetDisplyDetails(serializeCtr.Controls[k].Controls[j], "Text", htReturned[key].ToString());
                                        // The key is built from the sender's Name, like the
                                        // other keys of ht, so "ht:_name_key" reads it back.
                                        ht[((Control)sender).Name + "_" + key] = htReturned[key];
                                    }
                                }
                                else
                                {
                                    // A plain target name is looked up only among the host's
                                    // direct children. Setting Text raises that control's
                                    // TextChanged, so a target with its own TextChanged setting
                                    // runs its call in turn.
                                    int j = getControlIndex(serializeCtr, htRetValTar[key].ToString());
                                    if (j > -1)
                                    {
                                        SetDisplyDetails(serializeCtr.Controls[j], "Text", htReturned[key].ToString());
                                        ht[((Control)sender).Name + "_" + key] = htReturned[key];
                                    }
                                }

                            }


                        }


                    }
                }

            }
        }


        /// <summary>
        /// Follows first_Click, except when the method takes parameters and no parameterCount was
        /// given: then it is called with the sender and the KeyEventArgs, on both paths. It runs on
        /// every key press, loading the assembly and creating a new instance each time.
        /// </summary>
        static void first_KeyDown(object sender, KeyEventArgs e)
        {
            if (ht[((Control)sender).Name + "_dllName"] != null)
            {
                Assembly assembly = Assembly.Load(ht[((Control)sender).Name + "_dllName"].ToString());
                if (ht[((Control)sender).Name + "_className"] != null)
                {
                    Type t = assembly.GetType(ht[((Control)sender).Name + "_className"].ToString());
                    object obj = Activator.CreateInstance(t);

                    MethodInfo[] methods = t.GetMethods();

                    if (ht[((Control)sender).Name + "_functionName"] != null)
                    {
                        foreach (MethodInfo method in methods)
                        {
                            if (method.Name == ht[((Control)sender).Name + "_functionName"].ToString())
                            {
                                ParameterInfo[] methodParameters = method.GetParameters();

                                if (methodParameters.Length == 0 && ht[((Control)sender).Name + "_parameters"] == null)
                                {
                                    method.Invoke(obj, new object[0]);
                                    PobierzWartosciZwracane(methods, obj, sender);

                                }
                                else
                                {
                                    if (ht[((Control)sender).Name + "_parameters"] != null)
                                    {
                                        object[] parameters = (Object[])((Object[])ht[((Control)sender).Name + "_parameters"]).Clone();
                                        if (parameters != null)
                                        {

                                            if (methodParameters.Length != parameters.Length)
                                            {
                                            }
                                            else
                                            {
                                                for (int i = 0; i < parameters.Length; i++)
                                                {
                                                    if (Convert.ToString(parameters[i]).IndexOf("ht:_") >= 0)
                                                    {
                                                        parameters[i] = ht[parameters[i].ToString().Replace("ht:_", "")];
                                                    }
                                                    if (Convert.ToString(parameters[i]).IndexOf("contr:_") >= 0)
                                                    {
                                                        int j = getControlIndex(serializeCtr, parameters[i].ToString().Remove(parameters[i].ToString().IndexOf(" "), parameters[i].ToString().Length - parameters[i].ToString().IndexOf(" ")).Replace("contr:_", ""));
                                                        parameters[i] = GetPropertyValue(parameters[i].ToString().Remove(0, parameters[i].ToString().IndexOf("prop:_")).Replace("prop:_", ""), serializeCtr.Controls[j]);

                                                    }
                                                }
                                                method.Invoke(obj, parameters);
                                                PobierzWartosciZwracane(methods, obj, sender);

                                            }
                                        }
                                        else
                                        {
                                            method.Invoke(obj, new object[] { sender, e });

                                            PobierzWartosciZwracane(methods, obj, sender);
                                        }
                                    }
                                    else
                                    {
                                        // With no stored list the method needs exactly two
                                        // parameters that accept the sender and a KeyEventArgs,
                                        // otherwise Invoke throws TargetParameterCountException or
                                        // ArgumentException. A method with no parameters never
                                        // gets here, since the first branch took it.
                                        method.Invoke(obj, new object[] { sender, e });


                                        PobierzWartosciZwracane(methods, obj, sender);
                                    }
                                }

                            }
                        }
                    }
                    else MessageBox.Show("Nie podano nazwy funkcji - parametr: functionName");
                }
                else MessageBox.Show("Nie podano nazwy klasy - parametr: className");
            }
            else
            {
                if (ht[((Control)sender).Name + "_functionName"] != null)
                {
                    Type t = headClass.GetType();

                    MethodInfo method = t.GetMethod(ht[((Control)sender).Name + "_functionName"].ToString());
                    if (method != null)
                    {
                        ParameterInfo[] methodParameters = method.GetParameters();

                        if (methodParameters.Length == 0 && ht[((Control)sender).Name + "_parameters"] == null)
                        {
                            method.Invoke(headClass, new object[0]);
                        }
                        else
                        {
                            if (ht[((Control)sender).Name + "_parameters"] != null)
                            {
                                object[] parameters = (Object[])((Object[])ht[((Control)sender).Name + "_parameters"]).Clone();
                                if (parameters != null)
                                {
                                    if (methodParameters.Length != parameters.Length)
                                    {
                                    }
                                    else
                                    {
                                        for (int i = 0; i < parameters.Length; i++)
                                        {
                                            if (Convert.ToString(parameters[i]).IndexOf("ht:_") >= 0)
                                            {
                                                parameters[i] = htInfoXML[parameters[i].ToString().Replace("ht:_", "")];
                                            }
                                            if (Convert.ToString(parameters[i]).IndexOf("contr:_") >= 0)
                                            {
                                                int j = getControlIndex(serializeCtr, parameters[i].ToString().Remove(parameters[i].ToString().IndexOf(" "), parameters[i].ToString().Length - parameters[i].ToString().IndexOf(" ")).Replace("contr:_", ""));
                                                parameters[i] = GetPropertyValue(parameters[i].ToString().Remove(0, parameters[i].ToString().IndexOf("prop:_")).Replace("prop:_", ""), serializeCtr.Controls[j]);

                                            }
                                        }
                                        method.Invoke(headClass, parameters);
                                    }
                                }
                                else
                                {
                                    method.Invoke(headClass, new object[] { sender, e });
                                }
                            }
                            else
                            {
                                // On the headClass path the same fallback passes the sender and
                                // the KeyEventArgs, which fits a method shaped like a KeyDown
                                // handler; no results are read back here.
                                method.Invoke(headClass, new object[] { sender, e });
                            }
                        }
                    }
                    else MessageBox.Show("Brak funkcji o takiej nazwie");
                }
                else MessageBox.Show("Nie podano nazwy funkcji - parametr: functionName");

            }
        }


        // Tworzy kontrolke podanego typu i dodaje ja do kontrolki nadrzednej
        private static Control Create(string Typ, Control serializeControl)
        {
            // Element names outside ReturnType's list give null, and Activator.CreateInstance then
            // throws ArgumentNullException.
            Type t = ReturnType(Typ);

            object obj = Activator.CreateInstance(t);
            // The new control is appended to the parent's Controls with default size, position and
            // an empty Name; the property children read afterwards fill these in.
            serializeControl.Controls.Add((Control)obj);

            return (Control)obj;

        }

        /// <summary>
        /// Ustawia wlasciwosc kontrolki
        /// </summary>
        /// <param name="control">Kontrolka</param>
        /// <param name="propertyName">Nazwa wlasciwosci</param>
        /// <param name="propertyValue">Wartosc wlasciwosci</param>
        public static void SetDisplyDetails(Control control, string propertyName,  object propertyValue)
        {
            // Every public property whose name matches exactly is set, which is more than one only
            // when a derived type hides a base property of the same name. The value and the
            // property's type go to TypeDecoder.GetArg and its result is assigned; a name with no
            // match changes nothing, and a match without a setter makes SetValue throw
            // ArgumentException.
            System.Type type = control.GetType();

            PropertyInfo[] properties = type.GetProperties();

            foreach (PropertyInfo pr in properties)
            {
                if (pr.Name == propertyName)
                {
                    TypeDecoder typeDecoder = new TypeDecoder();
                    object newValue = typeDecoder.GetArg(propertyValue, pr.PropertyType);
                    pr.SetValue(control, newValue, null);
                }
            }

        }

        /// <summary>
        /// Returns the value of the last public property with that exact name, or null when none
        /// matches; that null then goes to the invoked method as its argument.
        /// </summary>
        private static object GetPropertyValue(string propertyName, Control control)
        {
            object value = null;

            System.Type type = control.GetType();
            PropertyInfo[] properties = type.GetProperties();

            foreach (PropertyInfo pr in properties)
            {
                if (pr.Name == propertyName)
                {
                    value = pr.GetValue(control, null);
                }

            }
            return value;
        }

        private static Type ReturnType(string val)
        {

            // The match is exact and case-sensitive on the XML element name, and anything not
            // listed returns null.
            switch (val)
            {
                case "Button":
                    return typeof(System.Windows.Forms.Button);
                case "TextBox":
                    return typeof(System.Windows.Forms.TextBox);
                case "NumericUpDown":
                    return typeof(System.Windows.Forms.NumericUpDown);
                case "DataGridStyle":
                    return typeof(System.Windows.Forms.DataGridTableStyle);
                case "DataGridColumnStyle":
                    return typeof(System.Windows.Forms.DataGridColumnStyle);
                case "Label":
                    return typeof(System.Windows.Forms.Label);
                case "CheckBox":
                    return typeof(System.Windows.Forms.CheckBox);
                case "ComboBox":
                    return typeof(System.Windows.Forms.ComboBox);
                case "Panel":
                    return typeof(System.Windows.Forms.Panel);
                case "DateTimePicker":
                    return typeof(System.Windows.Forms.DateTimePicker);
                case "PictureBox":
                    return typeof(System.Windows.Forms.PictureBox);
                case "WebBrowser":
                    return typeof(System.Windows.Forms.WebBrowser);
                case "ProgressBar":
                    return typeof(System.Windows.Forms.ProgressBar);
                case "AxShockwaveFlash":
                    return typeof(AxShockwaveFlashObjects.AxShockwaveFlash);
                default:
                    return null;
            }
        }


        /// <summary>
        /// Returns the index of the first direct child whose Name equals name exactly, or -1;
        /// grandchildren are not searched, and with duplicate names the earlier child wins.
        /// </summary>
        private static int getControlIndex(Control control, string name)
        {

            int i = -1;
            for (int index = 0; index < control.Controls.Count; index++)
            {
                if (control.Controls[index].Name == name)
                {
                    i = index;
                    break;
                }
            }

            return i;
        }


        /// <summary>
        /// Decodes the bytes into a Bitmap and copies it through an HBITMAP, so the returned Image
        /// no longer depends on the stream closed here; data that is not an image makes the Bitmap
        /// constructor throw ArgumentException.
        /// </summary>
        public static Image byteArrayToImage(byte[] byteArrayIn)
        {
            MemoryStream mStream = new MemoryStream(byteArrayIn);
            Bitmap bitmap = new Bitmap(mStream);
            Image returnImage = Image.FromHbitmap(bitmap.GetHbitmap());
            bitmap.Dispose();
            mStream.Close();
            return returnImage;
        }

        /// <summary>
        /// Works like first_KeyDown with EventArgs in place of KeyEventArgs. It fires on every
        /// change of Text, including changes made while ReadFromXML applies a Text element after
        /// the Event element and changes made by PobierzWartosciZwracane on target controls.
        /// </summary>
        static void first_TextChanged(object sender, EventArgs e)
        {
            if (ht[((Control)sender).Name + "_dllName"] != null)
            {
                Assembly assembly = Assembly.Load(ht[((Control)sender).Name + "_dllName"].ToString());
                if (ht[((Control)sender).Name + "_className"] != null)
                {
                    Type t = assembly.GetType(ht[((Control)sender).Name + "_className"].ToString());
                    object obj = Activator.CreateInstance(t);

                    MethodInfo[] methods = t.GetMethods();

                    if (ht[((Control)sender).Name + "_functionName"] != null)
                    {
                        foreach (MethodInfo method in methods)
                        {
                            if (method.Name == ht[((Control)sender).Name + "_functionName"].ToString())
                            {
                                ParameterInfo[] methodParameters = method.GetParameters();

                                if (methodParameters.Length == 0 && ht[((Control)sender).Name + "_parameters"] == null)
                                {
                                    method.Invoke(obj, new object[0]);
                                    PobierzWartosciZwracane(methods, obj, sender);

                                }
                                else
                                {
                                    if (ht[((Control)sender).Name + "_parameters"] != null)
                                    {
                                        object[] parameters = (Object[])((Object[])ht[((Control)sender).Name + "_parameters"]).Clone();
                                        if (parameters != null)
                                        {

                                            if (methodParameters.Length != parameters.Length)
                                            {
                                            }
                                            else
                                            {
                                                for (int i = 0; i < parameters.Length; i++)
                                                {
                                                    if (Convert.ToString(parameters[i]).IndexOf("ht:_") >= 0)
                                                    {
                                                        parameters[i] = ht[parameters[i].ToString().Replace("ht:_", "")];
                                                    }
                                                    if (Convert.ToString(parameters[i]).IndexOf("contr:_") >= 0)
                                                    {
                                                        int j = getControlIndex(serializeCtr, parameters[i].ToString().Remove(parameters[i].ToString().IndexOf(" "), parameters[i].ToString().Length - parameters[i].ToString().IndexOf(" ")).Replace("contr:_", ""));
                                                        parameters[i] = GetPropertyValue(parameters[i].ToString().Remove(0, parameters[i].ToString().IndexOf("prop:_")).Replace("prop:_", ""), serializeCtr.Controls[j]);

                                                    }
                                                }
                                                method.Invoke(obj, parameters);
                                                PobierzWartosciZwracane(methods, obj, sender);

                                            }
                                        }
                                        else
                                        {
                                            method.Invoke(obj, new object[] { sender, e });

                                            PobierzWartosciZwracane(methods, obj, sender);
                                        }
                                    }
                                    else
                                    {
                                        method.Invoke(obj, new object[] { sender, e });


                                        PobierzWartosciZwracane(methods, obj, sender);
                                    }
                                }

                            }
                        }
                    }
                    else MessageBox.Show("Nie podano nazwy funkcji - parametr: functionName");
                }
                else MessageBox.Show("Nie podano nazwy klasy - parametr: className");
            }
            else
            {
                if (ht[((Control)sender).Name + "_functionName"] != null)
                {
                    Type t = headClass.GetType();

                    MethodInfo method = t.GetMethod(ht[((Control)sender).Name + "_functionName"].ToString());
                    if (method != null)
                    {
                        ParameterInfo[] methodParameters = method.GetParameters();

                        if (methodParameters.Length == 0 && ht[((Control)sender).Name + "_parameters"] == null)
                        {
                            method.Invoke(headClass, new object[0]);
                        }
                        else
                        {
                            if (ht[((Control)sender).Name + "_parameters"] != null)
                            {
                                object[] parameters = (Object[])((Object[])ht[((Control)sender).Name + "_parameters"]).Clone();
                                if (parameters != null)
                                {
                                    if (methodParameters.Length != parameters.Length)
                                    {
                                    }
                                    else
                                    {
                                        for (int i = 0; i < parameters.Length; i++)
                                        {
                                            if (Convert.ToString(parameters[i]).IndexOf("ht:_") >= 0)
                                            {
                                                parameters[i] = htInfoXML[parameters[i].ToString().Replace("ht:_", "")];
                                            }
                                            if (Convert.ToString(parameters[i]).IndexOf("contr:_") >= 0)
                                            {
                                                int j = getControlIndex(serializeCtr, parameters[i].ToString().Remove(parameters[i].ToString().IndexOf(" "), parameters[i].ToString().Length - parameters[i].ToString().IndexOf(" ")).Replace("contr:_", ""));
                                                parameters[i] = GetPropertyValue(parameters[i].ToString().Remove(0, parameters[i].ToString().IndexOf("prop:_")).Replace("prop:_", ""), serializeCtr.Controls[j]);

                                            }
                                        }
                                        method.Invoke(headClass, parameters);
                                    }
                                }
                                else
                                {
                                    method.Invoke(headClass, new object[] { sender, e });
                                }
                            }
                            else
                            {
                                method.Invoke(headClass, new object[] { sender, e });
                            }
                        }
                    }
                    else MessageBox.Show("Brak funkcji o takiej nazwie");
                }
                else MessageBox.Show("Nie podano nazwy funkcji - parametr: functionName");

            }
        }



    }


}
