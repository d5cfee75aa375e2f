namespace MidBossClassic
{
    public abstract class BlobTileset
    {

        protected BlobTileset()
        {
        }
    }
}
