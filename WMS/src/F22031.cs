/*
 * Lets the user pick a task from the "wms_ukoly" selection list and passes the chosen id to
 * Globals.PrevzetiUkolu during BeforeLoadFunction. It then throws FSilentException, so the
 * function's own form is not opened after a successful handover or after a caught error.
 */
#region using

using System;
using System.Collections;
using System.Windows.Forms;
using Base;
using Message = Base.Message;

#endregion

namespace WMS
{
    /// <summary>
    /// Výběr z úkolů pro převzetí k dokladovému zpracování
    /// </summary>
    internal class F22031 : FFunction
    {
        public F22031(FunctionInfo fi, Hashtable param)
            : base(fi, param)
        { }

        protected override void BeforeLoadFunction()
        {
            try
            {
                base.BeforeLoadFunction();
                int ukol;
                UserDataParams udp = new UserDataParams(Finfo.Funkce);
                FSelect.Config cfg = new FSelect.Config("wms_ukoly", FSelect.ButtonsEnum.OkStorno, udp, true, true, Message.GetMessage("Seznam úkolů"));
                using (FSelect Fsel = new FSelect(cfg))
                    ukol = Fsel.GetIntValue;
                // A cancelled or empty selection gives 0 or less; the exception is routed to
                // CatchEx below.
                if (ukol <= 0)
                    throw new FFunctionException("Nebyl nalezen žádný úkol k převzetí.");
                Globals.PrevzetiUkolu(ukol);
            }
            catch (Exception exc)
            {
                Globals.CatchEx(exc);
            }
            // Reached after the try block completes or CatchEx returns; this stops the function
            // from loading its form.
            throw new FSilentException();
        }
    }
}
