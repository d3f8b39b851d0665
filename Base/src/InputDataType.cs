namespace Base
{
    ///<summary> Datový typ zadávané hodnoty </summary>
    public enum InputDataType
    {
        Text,
        Integer,
        Decimal,
        DateTime,
        String
    }

    ///<summary> Průběh opakované operace (okno nebo kurzor s auditlogem) </summary>
    public interface IProgress
    {
        ///<summary> Zaznamená další pokus a počká delay sekund; vrací, jestli pokračovat dalším pokusem </summary>
        bool NextStep(string text, int delay);
    }
}

namespace Base.Data
{
}
