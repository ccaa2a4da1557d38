namespace SOLNOTEC.SDK
{
    using System;

    /// <summary>
    /// The wire id of a type, or the explicit wire value of an enum member.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Field)]
    public class SOLNOTECApiAttribute : Attribute
    {
        public string Id { get; set; }
    }
}
