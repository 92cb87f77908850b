using ProGen.CIL.Contracts;
using System.IO;
using System.Xml;

internal sealed class HoleXmlWriter : HoleBase
{
    internal XmlWriter writer;
    internal MemoryStream stream;

    internal HoleXmlWriter(IServicesBase servicesBase, AppSettings appSettings)
      : base(servicesBase, appSettings)
    {
        this.writer = null;
        // Preallocated once and reused for every hole; WriteVariant empties it before each write.
        this.stream = new MemoryStream(3000000);
    }

    internal void WriteHole(IHole hole)
    {
        WriteVariant(ref this.writer, ref this.stream, new DetSet(hole, base.czz, hole.Type, hole.Thickness, Shape.WaveForm, 0.0));
        this.CloseWriter();
    }

    private static void WriteVariant(ref XmlWriter xmlDoc, ref MemoryStream memoryStream, DetSet blankVariant)
    {
        memoryStream.SetLength(0L);
        memoryStream.Seek(0L, SeekOrigin.Begin);
        QuickSheetDictionary quick = new QuickSheetDictionary();
        SheetCreator sheetCreator = new SheetCreator(blankVariant, quick);
        sheetCreator.CreateSheet(false);
        if (xmlDoc == null)
            xmlDoc = XmlWriter.Create(memoryStream, new XmlWriterSettings()
            {
                CloseOutput = true,
                NewLineOnAttributes = true,
                Indent = false
            });
        else if (xmlDoc.WriteState != WriteState.Closed)
            xmlDoc.Close();
        // CloseOutput is false, so closing this writer leaves the stream open and readable.
        xmlDoc = XmlWriter.Create(memoryStream, new XmlWriterSettings()
        {
            CloseOutput = false,
            NewLineOnAttributes = true,
            Indent = false
        });
        xmlDoc.WriteStartDocument();
        ExportSheetManager.SetShiftsToDxf(ref quick);
        Constructor constructor = new Constructor();
        constructor.ConstructDxf(quick, xmlDoc);
        // Only flushes; the document is finished when CloseWriter closes the writer.
        xmlDoc.Flush();
    }

    private void CloseWriter()
    {
        if (this.writer.WriteState != WriteState.Closed)
            this.writer.Close();
        // Rewinds so readers of stream start at the XML declaration.
        this.stream.Seek(0L, SeekOrigin.Begin);
    }
}
