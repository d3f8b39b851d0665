/*
 * Resolves a scanned or typed code to a source-document id through a selection dialog, with the
 * info class then derived from the stored document id. GetParameterValue opens FSelect, configured
 * with the function number, title and barcode, and returns the chosen id. ProcessParameters takes
 * the document id from the hashtable, stores it in Subject and runs ProcessBarcode with an empty
 * string.
 */
namespace WMS
{
    using BarCodeScanner;
    using Base;
    
    class F22021 : FInfo
    {
        public F22021(FFunction.FunctionInfo fi, System.Collections.Hashtable ht)
            : base(fi, ht)
        {
        }


        /// <summary>
        /// The info class is derived from the source document currently held in Subject.
        /// </summary>
        protected override int InfoClassNumber()
        {
            return GetClassFromPodklad(this.Subject);
        }

        protected override bool ShowInputBox()
        {
            return true;
        }
        protected override bool ShowButtons()
        {
            return false;
        }
        
        protected override void BtnOK_Click()
        { 
        }
        
        protected override string GetParameterName()
        {
            return ":podklad";
        }

        protected override int GetParameterValue(string barcode, BarCodeScanner.BarCodeTypes CodeType)
        {
            int id = 0;

            // The standard function number becomes the FSelect configuration key, and the WMS
            // function is passed as a user parameter.
            int function = (int)Finfo.StdFunkce;
            FSelect.Config confSel = new FSelect.Config(function.ToString(), FSelect.ButtonsEnum.OkStorno, false, true);
            confSel.ConfigXmlRun.UserDataParams.AddParameter("funkceWMS", Finfo.Funkce);
            confSel.Reference = barcode;
            confSel.Nadpis = Finfo.Nazev;
            
            using (FSelect fSel = new FSelect(confSel))
            {
                // A non-positive id leaves TextBoxValue untouched. Otherwise the second column of
                // the selected row, uppercased, is shown in the input box when the row has one.
                id = fSel.GetIntValue;
                if (id > 0 && fSel.SelectedRow.Table.Columns.Count > 1)
                    this.TextBoxValue = fSel.SelectedRow[1].ToString().ToUpper();
            }

            return id;
        }

        protected override void ProcessParameters(System.Collections.Hashtable ht)
        {
            // With no hashtable or no document key, Subject is reset to 0 and nothing else runs.
            if (ht == null || !ht.Contains(HT_KEY_PODKLAD))
            {
                Subject = 0;
                return;
            }
            else
            {
                // A value that does not convert falls back to 0.
                Subject = Others.ConvertToInt(ht[HT_KEY_PODKLAD], 0);
                ProcessBarcode(string.Empty);
                if (ht.Contains(HT_KEY_PODKLAD_REFER))
                {
                    // The reference text is set after ProcessBarcode, so it is what the input box
                    // ends up showing.
                    TextBoxValue = ht[HT_KEY_PODKLAD_REFER].ToString();
                }
            }
        }

    }
}
