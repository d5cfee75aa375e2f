namespace Galsavel.Framework.Networking
{
}
