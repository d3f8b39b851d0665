namespace XmlCommunicator
{
    using System.Xml;

    /// <summary>
    /// Třída pro podporu zprávy typu DELETE.
    /// </summary>
	public class XmlDelete : XmlRequest
	{
        /// <summary>
        /// Přepsané ze základní třídy. Rozpoznává zprávu XML jako DELETE
        /// </summary>
        internal override string MessageName()
        {
            // This returned name is what marks the message as DELETE, so changing it changes the
            // message type.
            return @"DELETE";
        }

        /// <summary>
        /// Přepsané ze základní třídy. Pro zprávu DELETE se nepoužívají žádné atributy zprávy.
        /// </summary>
        internal override void WriteMessageAttributes(XmlWriter writer) { }

        #region Konstruktor
        /// <summary>
        /// Konstruktor
        /// </summary>
		public XmlDelete()
		{
		}
        #endregion
    }
}
