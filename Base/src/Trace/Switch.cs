namespace Base.Trace
{
    ///<summary> Stupně trasování pro Trace.EnabledTrace (0 trasování zakazuje, 1 je Others.TraceEnabled) </summary>
    public static class Switch
    {
        ///<summary> Ladění: nejpodrobnější trasování </summary>
        public const int Ladeni = 2;
    }
}
