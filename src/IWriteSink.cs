/// <summary>
/// Writes its content through a supplied ImageExporter via Write.
/// </summary>
internal interface IWriteSink
{
    void Write(ImageExporter exporter);
}
