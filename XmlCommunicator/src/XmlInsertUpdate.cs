using System.Xml;

namespace XmlCommunicator
{
    public class XmlInsertUpdate : XmlRequest
    {

        /// <summary>
        /// metoda pro pridani polozek do zaznamu - tyto musi byt pridany do zaznamu,
        /// aby se spravne vlozily pri prikazu insertupdate.
        /// </summary>
        public void AddSlavesToRecord(ref Record record, Slaves polozky)
        {
            // Replaces the record's whole Slaves object instead of merging. The same instance is
            // kept, so later changes to polozky still show in the output.
            record.Entries = polozky;
        }
     
        internal override string MessageName()
        {
            return "INSERTUPDATE";
        }

        /// <summary>
        /// INSERTUPDATE carries no message attributes.
        /// </summary>
        internal override void WriteMessageAttributes(XmlWriter writer)
        {
            //no attributes for this message
        }
    }

}
