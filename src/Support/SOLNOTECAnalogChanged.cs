/*
 * Callback signature that carries one new unsigned 16-bit analog value.
 */
namespace SOLNOTEC.Support
{
    public delegate void SOLNOTECAnalogChanged(ushort value);
}
