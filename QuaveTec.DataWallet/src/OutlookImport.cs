/*
 * Opens Outlook through COM interop, finds the default Contacts folder once and caches it, then
 * reads contact items into a SafeSet. ContactItemProperties lists the property names of the first
 * contact so a caller can choose which ones to import. ImportContacts then reads those named
 * properties from each contact, flattens line breaks, and keeps only contacts with at least one
 * non-empty value. Both public methods reach the folder through AccessContactsFolder. Dispose
 * drops both references, and logs off and quits Outlook only when bLogOnOff is set.
 */
using System;
using System.Collections;

using Microsoft.Office.Interop.Outlook;

namespace QuaveTec.DataWallet
{
public class OutlookImport : IDisposable
   {
   // members
   protected Microsoft.Office.Interop.Outlook.Application appOtlk = null;
   protected MAPIFolder mpfld = null;

   protected bool bLogOnOff = false;

   // methods
   public OutlookImport()
      {
      appOtlk = new Microsoft.Office.Interop.Outlook.ApplicationClass();
      }

   /// <summary>
   /// Resolves the folder lazily and caches it; a failure leaves mpfld null, so the next call tries
   /// again instead of keeping the error.
   /// </summary>
   protected bool AccessContactsFolder()
      {
      if (mpfld == null)
         {
         try
            {
            NameSpace ns = appOtlk.GetNamespace("mapi");
            if (bLogOnOff)
               ns.Logon("Outlook", Type.Missing, false, true);
            mpfld = ns.GetDefaultFolder(OlDefaultFolders.olFolderContacts);
            }
         catch
            {
            mpfld = null;
            }
         }

      return (mpfld != null);
      }

   public string[] ContactItemProperties()
      {
      string[] asProps = new string[0];

      if (!AccessContactsFolder() || mpfld.Items.Count == 0)
         return asProps;

      // Outlook collections are 1-based, so index 1 is the first item; the Count check above keeps
      // this from running on an empty folder.
      object o = mpfld.Items[1];
      ContactItem ctct = o as ContactItem;
      if (ctct == null)
         return asProps;

      // the one we've got is the first one in the folder - apparently it doesn't correspond to the 
      // MyContact properties - so it's not a complete set. However it gives us some indication of what
      // properties might be leading.
      asProps = new string[ctct.ItemProperties.Count];
      int i = 0;
      foreach (ItemProperty ip in ctct.ItemProperties)
         {
         string sName = ip.Name;
         asProps[i++] = sName;
         }

      return asProps;
      }

   public SafeSet ImportContacts(string sSetName, string[] asProps, out string sMsg)
      {
      SafeSet ssReturn = null;
      sMsg = null;
      try
         {
         if (!AccessContactsFolder())
            {
            sMsg = "Unable to access Contacts folder";
            }
         else
            {
            // create a safe set
            ssReturn = new SafeSet(sSetName, asProps);

            // interate the contacts in the folder
            foreach (object o in mpfld.Items)
               {
               // One list per contact, filled in asProps order, so each field lines up with the
               // set's field names.
               ArrayList alFields = new ArrayList();

               // try to retrieve all the property indicated
               ContactItem ctct = o as ContactItem;
               if (ctct != null)
                  {
                  int cMiss = 0;
                  foreach (string sProp in asProps)
                     {
                     object oProp = ctct.ItemProperties[sProp];
                     ItemProperty ip = oProp as ItemProperty;
                     string sPropData = GetItemPropertyString(ip);
                     // Counts empty values; with three properties that are all empty, cMiss
                     // reaches 3 and the contact is skipped.
                     if (sPropData.Length == 0)
                        cMiss++;

                     alFields.Add(sPropData);
                     }

                  if (cMiss < asProps.Length)        // something in the set
                     {
                     SafeRow srow = ssReturn.AddRow();
                     srow.Fields = alFields;
                     }
                  }
               }
            }

         // An import that yields no rows returns null, the same as a failure, but sMsg stays null
         // in this case.
         if (ssReturn != null && ssReturn.Rows.Count == 0)
            ssReturn = null;
         }
      catch (System.Exception e)
         {
         sMsg = e.Message;
         ssReturn = null;
         }

      return ssReturn;
      }

   protected string GetItemPropertyString(ItemProperty prop)
      {
      string sReturn = "";
      if (prop == null)
         return sReturn;

      // Any error while reading or converting the value, including a null Value, gives an empty
      // string, which counts as a missing field.
      try
         {
         sReturn = SafeString(prop.Value.ToString());
         }
      catch 
         {
         sReturn = "";
         }
      return sReturn;
      }

   protected string SafeString(string sin)
      {
      // there can be no CR's or newlines in our fields
      string sOut = sin.Replace('\r', ',');
      // CR becomes a comma and LF becomes a space, so a "\r\n" pair turns into ", ".
      sOut = sOut.Replace('\n', ' ');
      return sOut;
      }

   public void Dispose()
      {
      mpfld = null;

      if (appOtlk != null)
         {
         // Logs off and quits only when bLogOnOff is set; otherwise the Outlook instance is only
         // released.
         if (bLogOnOff)
            {
            NameSpace ns = appOtlk.GetNamespace("mapi");
            if (ns != null)
               ns.Logoff();
            appOtlk.Quit();
            }

         appOtlk = null;
         }
      }
   }
}
