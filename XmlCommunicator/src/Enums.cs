namespace XmlCommunicator
{
    /// <summary>
    /// Výčty zpráv XML. Kde se hodnota zapisuje přes ToString(), je název členu zároveň hodnotou ve zprávě.
    /// </summary>
    public enum AHRowType
    {
        master,
        slave
    }

    public enum AHLogicalOperator
    {
        and,
        or
    }

    /// <summary>
    /// Operátor položky AdHoc filtru, zapisuje se jako atribut operator="...".
    /// </summary>
    public enum AHOperator
    {
        equal,
        greaterThan,
        greaterThanOrEqual,
        lessThan,
        lessThanOrEqual,
        notEqual,
        contains,
        doesNotContain,
        doesNotStartWith,
        startsWith,
        between,
        notNull,
        Null
    }

    public enum RelationSide
    {
        Left,
        Right
    }

    /// <summary>
    /// Zapisuje se jako atribut action="...".
    /// </summary>
    public enum RelationAction
    {
        replace
    }

    public enum SlavesAction
    {
        Replace
    }

    public enum BrowseLookUp
    {
        userDefault,
        IdDefined,
        All
    }

    public enum BrowseType
    {
        template,
        Browse
    }

    /// <summary>
    /// Ascending je první, protože nový SortColumn bere výchozí hodnotu.
    /// </summary>
    public enum SortDirection
    {
        Ascending,
        Descending
    }

    /// <summary>
    /// Zapisuje se jako atribut likeCondition operator="...".
    /// </summary>
    public enum LikeOperator
    {
        StartsWith
    }

    /// <summary>
    /// Zapisuje se jako atribut compareCondition operator="...", None jako prázdný operátor.
    /// </summary>
    public enum CompareOperator
    {
        None,
        Equal
    }

    public enum Print
    {
        Printer,
        File
    }
}
