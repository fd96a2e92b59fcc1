namespace CyroRio.Classes
{
    /// <summary>
    /// Kinds of survey station. The member name is part of the block and layer names, for example
    /// "Telbevex_Basic_STATION" and "Basic_STATION", so the spelling must not change.
    /// </summary>
    public enum STNTypes
    {
        Basic,
        Main,
        Auxilary
    }
}
