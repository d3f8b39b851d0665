/*
 * Holds one terminal form as a list of its controls and builds that list from an INI definition.
 * CreateNonVisualForm reads the DefForm section into the form's fields, clears the list, then
 * turns each numbered Objekt section into a control by its type and lets the control read its own
 * section. The lookup helpers scan the list in order and return the first match or null. The
 * scanner type is written through a setter and read back only as a display name, and Dispose
 * passes disposal on to every control in the list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using Base;
using BrameRia;
using BarCodeScanner;

namespace BrameRia
{
    /// <summary>
    /// Controls are the list's own items, so foreach over this walks them in the order they were
    /// added.
    /// </summary>
    public sealed class TermForm : System.Collections.Generic.List<TFControl>,IDisposable
    {
        public const int FormID_MessageForm = 1000001;
        public const int FormID_OKMessageForm = 1000002;
        public const int FormID_AnoNeMessageForm = 1000003;
        public const int FormID_AnoNeStornoMessageForm = 1000004;
        public const int FormID_LoginForm = 1000010;
        public const int FormID_KonfiguraceBrowseru = 1000011;
        public const int FormID_VyberLoginForm = 1000012;
        public bool isSentToServer = false;
        public Color Barva;
        public TypZvuku Zvuk;
        public int AktivniObjID;
        public int ID;
        public int Tag;
        public int ExitObjID;
        public int ExitCode;
        public String SysName;
        public string ExitParam;
        /// <summary>
        /// Write-only; the stored value can be read back only as a name through GetScannerDataType.
        /// </summary>
        public BarCodeTypes ScannerDataType { set { this._ScannerDataType = value; } }
        public string ScannerData = String.Empty;
        public bool Scanner;
        public bool EscapeToExit;
        /// <summary>
        /// Unknown is not listed in GetScannerDataType, so a form whose type is never set reports
        /// an empty string.
        /// </summary>
        private BarCodeTypes _ScannerDataType = BarCodeTypes.Unknown;

        TMenu OptionMenu;
        public TermForm()
        {
            // AktivniObjID starts at 0, so until a definition is read, getFocusedControl returns a
            // control whose ID is 0, if there is one.
            this.ExitCode = this.ExitObjID = this.Tag = this.ID = AktivniObjID = 0;
            this.OptionMenu = new TMenu();
        }
        /// <summary>
        /// Several add-on variants share a single name, as in UPCA; unlisted types give an empty
        /// string.
        /// </summary>
        public String GetScannerDataType()
        {
            switch (_ScannerDataType)
            {
                case BarCodeTypes.Code39: return "CODE 39";
                case BarCodeTypes.Codabar: return "CODABAR";
                case BarCodeTypes.Code128auto: return "CODE 128";
                case BarCodeTypes.D2Of5: return "D2OF5";
                case BarCodeTypes.Int2Of5: return "I2OF5";
                case BarCodeTypes.Code93full: return "CODE 93";
                // The plain code and its two add-on variants share one name; the EAN and UPCE
                // groups below follow the same pattern.
                case BarCodeTypes.UPCAdd2:
                case BarCodeTypes.UPCA: 
                case BarCodeTypes.UPCAdd5: return "UPCA";
                case BarCodeTypes.UPCEadd2:
                case BarCodeTypes.UPCE0:
                case BarCodeTypes.UPCEadd5: return "UPCE0";
                case BarCodeTypes.EAN8Add2:
                case BarCodeTypes.EAN8:
                case BarCodeTypes.EAN8add5: return "EAN 8";
                case BarCodeTypes.EAN13add2:
                case BarCodeTypes.EAN13:
                case BarCodeTypes.EAN13add5: return "EAN 13";
                // Plain Code128 is reported as "EAN 128", and Code128auto as "CODE 128".
                case BarCodeTypes.Code128: return "EAN 128";
                case BarCodeTypes.UPCE0add5:
                case BarCodeTypes.UPCE1:
                case BarCodeTypes.UPCE1add5: return "UPCE1";
                case BarCodeTypes.Tripoptik: return "TRIOPTIK";
                case BarCodeTypes.Bookland: return "BOOKLAND";
                case BarCodeTypes.Coupon: return "COUPON";
                case BarCodeTypes.PDF417: return "PDF417";  
                case BarCodeTypes.F2Of5Ident: return "2OF5";
                case BarCodeTypes.F2Of5IDLogistic: return "MSI";
                case BarCodeTypes.QRCODE: return "QRCODE";
                case BarCodeTypes.DATAMATRIX: return "DATAMATRIX";
                case BarCodeTypes.SEMACODE: return "SEMACODE";
                case BarCodeTypes.AZTEKCODE: return "AZTEK";
                case BarCodeTypes.MAXICODE: return "MAXICODE";
                default: return "";
            }
        }

        /// <summary>
        /// Returns the first button flagged Default in list order, or null when there is none.
        /// </summary>
        public TFControl getDefaultButton()
        {
            foreach (TFControl f in this)
            {
                // The is check comes first, so controls that are not buttons are skipped before
                // the cast.
                if ((f is TButton) && (f as TButton).Default)
                {
                    return f;
                }
            }
            return null;
        }

        /// <summary>
        /// Works like getDefaultButton but looks for the Cancel flag.
        /// </summary>
        public TFControl getCancelButton()
        {
            foreach (TFControl f in this)
            {
                if ((f is TButton) && (f as TButton).Cancel)
                {
                    return f;
                }
            }
            return null;
        }

        /// <summary>
        /// The low byte is red, as in a Windows COLORREF; 0x0000FF is red and 0xFF0000 is blue. The
        /// alpha is always 255.
        /// </summary>
        public static Color getColorFromRGB(int rgb) {
            // Example: 0x336699 gives red 0x99 = 153, green 0x66 = 102 and blue 0x33 = 51. The
            // masks drop the top byte, so it has no effect.
            return Color.FromArgb((rgb & 0xff), ((rgb & 0xff00) >> 8), ((rgb & 0xff0000) >> 16));
        }

        /// <summary>
        /// Reading the definition again replaces the form's settings and controls in place.
        /// </summary>
        public void CreateNonVisualForm(IniString defFormIni)
        {
			using (Base.Trace.TraceScope scope = Program.Trace.CreateScope("CreateNonVisualForm", "TermForm"))
			{
                IniSection defForm = defFormIni["DefForm"];
                // Each DefForm read falls back to the field's current value, so a missing key
                // leaves the earlier setting as it was.
                this.ID = defForm.getIntValue("ID", this.ID);
                this.Scanner = defForm.getBooleanFromInteger("Scanner", this.Scanner);
				this.AktivniObjID = defForm.getIntValue("AktivniPoleID", this.AktivniObjID);
				this.EscapeToExit = defForm.getBooleanFromInteger("XTlacitko", this.EscapeToExit);
				this.SysName = defForm.getStringValue("SysName", this.SysName);
				// The old controls are dropped without being disposed.
				this.Clear();

                // The default background, 0xd6d3d6, is a light grey in this byte order.
                int BarvaInt = defForm.getIntValue("Barva", 0xd6d3d6);
                this.Barva = getColorFromRGB(BarvaInt);

				// When Zvuk is missing, the current enum name is parsed back, so the sound stays
				// the same.
				String zvuk = defForm.getStringValue("Zvuk", this.Zvuk.ToString());
				// An unknown sound name throws and ends building the form, since this parse is
				// outside the per-object try.
				this.Zvuk = (TypZvuku)Enum.Parse(typeof(TypZvuku), zvuk, true);
                // Example: with Objekt1, Objekt2 and Objekt4 present, only the first two are read,
                // because the loop stops at Objekt3.
                int nextKey = 1;
				// Objects are read from Objekt1 upward, and the first missing number ends the
				// list.
				while (defFormIni.ContainsKey("Objekt" + nextKey.ToString()))
				{
					try
					{
						IniSection sekceItem = defFormIni["Objekt" + nextKey.ToString()];
						TFControl formObj = null;
                        // The header section is read only at the Ladeni trace level, so it is
                        // needed only for this log line.
                        if (Program.Trace.EnabledTrace == Base.Trace.Switch.Ladeni)
                        {
                            IniSection sekceHlavicka = defFormIni["Hlavicka"];
                            // The placeholders reorder the arguments, so the line shows the
                            // instance name, then the ID, then the type.
                            scope.WriteInfo("InstanceName: {0}, ID: {2}, Typ: {1}", sekceHlavicka.getStringValue("InstanceName", ""),
														sekceItem.getStringValue("Typ", ""), Convert.ToString(this.ID));
						}
						// An unknown type throws and is logged; finally still moves on to the next
						// object, so a bad object is skipped and does not end the loop.
						switch ((TypFormControl)Enum.Parse(typeof(TypFormControl), sekceItem.getStringValue("Typ", ""), true))
						{
							case TypFormControl.Button:
                                formObj = new TButton(this);
								break;
							case TypFormControl.Label:
                                formObj = new TLabel(this);
								break;
							case TypFormControl.CheckBox:
                                formObj = new TCheckBox(this);
								break;
							case TypFormControl.Edit:
                                formObj = new TEdit(this);
								break;
							case TypFormControl.Memo:
                                formObj = new TMemo(this);
								break;
							case TypFormControl.Line:
                                formObj = new TLine(this);
								break;
							case TypFormControl.ComboBox:
                                formObj = new TComboBox(this);
								break;
							case TypFormControl.Browser:
                                formObj = new TBrowser(this);
								break;
							case TypFormControl.Bevel:
                                formObj = new TBevel(this);
								break;
							case TypFormControl.Image:
                                formObj = new TImage(this);
								break;
							case TypFormControl.DrawBox:
                                formObj = new TDrawBox(this);
								break;
                        }
						// The control constructors receive this form and are left to add
						// themselves to it.
						if (formObj != null)
							formObj.CreateFromINI(sekceItem);
					}
					catch (Exception ex)
					{
						// The failure is logged in this method's trace scope and the loop
						// continues with the next object.
						scope.WriteCaughtException(ex);
					}
					finally
					{
                        // The increment is in finally so that a failing object cannot make the
                        // loop read the same key again.
                        nextKey++;
					}
				}
			}
        }

        //****************Pomocne fce pro ziskani objektu formu****************
        public TFControl getControlByID(int ID)
        {
            // Returns the first control with a matching ID; when IDs repeat, later controls are
            // never found.
            foreach (TFControl f in this)
            {
                if (f.ID.Equals(ID))
                {
                    return f;
                }
            }
            return null;
        }

        public TFControl getControlBySysname(string sysName)
        {
            foreach (TFControl f in this)
            {
                // string.Equals compares ordinally, so the sysname must match exactly, including
                // case.
                if (f.SysName.Equals(sysName))
                {
                    return f;
                }
            }
            return null;
        }
        /// <summary>
        /// Gives the control whose ID matches AktivniPoleID, or null when none does.
        /// </summary>
        public TFControl getFocusedControl()
        {
            foreach (TFControl f in this)
            {
                // AktivniObjID comes from AktivniPoleID in CreateNonVisualForm, or stays 0 when
                // the key is missing.
                if (f.ID == AktivniObjID)
                    return f;
            }
            return null;
        }

        /// <summary>
        /// Disposes each control in turn but leaves them all in the list.
        /// </summary>
        public void Dispose()
        {
            foreach (TFControl c in this)
            {
				c.Dispose();
            }
        }
    }
}
