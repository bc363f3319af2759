namespace JsonUI
{
    /// <summary>
    /// The kind of an entry of the shared JSON menu: a toggle button, or a selection list that
    /// takes one or several choices (the item's "multiple" flag).
    /// </summary>
    public enum MenuItemType
    {
        Button, SingleSelect, MUltiSelect
    }
}
