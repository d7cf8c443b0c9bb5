// Stand-in for the Microsoft.Office.Interop.Outlook assembly, which drives the Outlook program
// through COM and is not available here. It holds only the types and members that DataWallet calls.
// The Contacts folder is a CSV file named by the environment variable OUTLOOK_CONTACTS: the first
// line holds the property names, then one contact a line. Without the file the folder cannot be
// reached.
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.VisualBasic.FileIO;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlDefaultFolders { olFolderContacts = 10 }

    public class Application
    {
        public NameSpace GetNamespace(string type)
        {
            return new NameSpace();
        }

        public void Quit()
        {
        }
    }

    public class ApplicationClass : Application
    {
    }

    public class NameSpace
    {
        public void Logon(object profile, object password, object showDialog, object newSession)
        {
        }

        public void Logoff()
        {
        }

        public MAPIFolder GetDefaultFolder(OlDefaultFolders folder)
        {
            string path = Environment.GetEnvironmentVariable("OUTLOOK_CONTACTS");
            if (string.IsNullOrEmpty(path) || !System.IO.File.Exists(path))
                throw new InvalidOperationException("The Contacts folder cannot be reached.");

            Items items = new Items();
            using (TextFieldParser parser = new TextFieldParser(path))
            {
                parser.SetDelimiters(",");
                string[] names = parser.ReadFields() ?? new string[0];
                while (!parser.EndOfData)
                {
                    string[] values = parser.ReadFields();
                    ContactItem contact = new ContactItem();
                    for (int i = 0; i < names.Length; i++)
                        contact.ItemProperties.Add(new ItemProperty(names[i], i < values.Length ? values[i] : ""));
                    items.Add(contact);
                }
            }
            return new MAPIFolder(items);
        }
    }

    public class MAPIFolder
    {
        internal MAPIFolder(Items items)
        {
            Items = items;
        }

        public Items Items { get; }
    }

    /// <summary>A folder's items, 1-based as in Outlook.</summary>
    public class Items : IEnumerable
    {
        private readonly List<object> list = new List<object>();

        internal void Add(object item)
        {
            list.Add(item);
        }

        public int Count
        {
            get { return list.Count; }
        }

        public object this[int index]
        {
            get { return list[index - 1]; }
        }

        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }
    }

    public class ContactItem
    {
        public ItemProperties ItemProperties { get; } = new ItemProperties();
    }

    public class ItemProperties : IEnumerable
    {
        private readonly List<ItemProperty> list = new List<ItemProperty>();

        internal void Add(ItemProperty property)
        {
            list.Add(property);
        }

        public int Count
        {
            get { return list.Count; }
        }

        /// <summary>The property of that name, or null.</summary>
        public ItemProperty this[string name]
        {
            get { return list.Find(p => p.Name == name); }
        }

        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }
    }

    public class ItemProperty
    {
        internal ItemProperty(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }
    }
}
