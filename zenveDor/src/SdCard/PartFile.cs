/*
 * Describes a compiled part for the SD card header: its date, the address where motion commands
 * begin, machining and compile time, and one millimetre extent per axis. asBuffer writes these as
 * indented XML into a buffer the size of the reserved header blocks, and fromBuffer parses such a
 * buffer back into the same fields.
 */
using System;
using System.IO;
using System.Xml;
using Org.Mentalis.Files;

namespace zenveDor.SdCard
{
  public class PartFile
  {
    /// <summary>
    /// Motion commands start right after these blocks, at 6 times the data block size.
    /// </summary>
    internal const int blocksReservedForHeader       = 6;

    private DateTime date;
    private int motionCommandsStartingAddress;
    private Extent[] extents;
    private TimeSpan machiningTime, compileTime;

    private int headerSize() {
      return addressOfBlock(blocksReservedForHeader);
    }

    private int addressOfBlock(int blockNumber) {
      return blockNumber * ZenveDor.DataBlockSize;
    }

    internal Buffer headerBufferWithZeros()
    {
      return new Buffer(headerSize());
    }
 
    public PartFile(Machine machine)
    {
      date = DateTime.Today;
      motionCommandsStartingAddress =
        addressOfBlock(blocksReservedForHeader);
      // Extents start as one fresh Extent per axis; fromBuffer fills these in place, so the
      // machine must have at least as many axes as the header lists.
      extents             = new Extent[machine.Axes.Length];
      foreach(AxisState axis in machine.Axes)
      {
        extents[axis.Id]     = new Extent();
      }
    }

    internal Extent[] Extents
    {
      // Replaces the whole array; close passes in the extents collected during compilation.
      set { extents = value; }
    }
    
    internal TimeSpan MachiningTime
    {
      get { return machiningTime; }
      set { machiningTime = value; }
    }

    internal TimeSpan CompileTime
    {
      get { return compileTime; }
      set { compileTime = value; }
    }


    internal Buffer asBuffer()
    {
      // The XML text is built in memory first and then copied into a header-sized buffer.
      StringWriter sw       = new StringWriter();
      XmlTextWriter xmlWriter = new XmlTextWriter(sw);
      try
      {
        xmlWriter.Formatting = System.Xml.Formatting.Indented;
        xmlWriter.WriteStartDocument();
        xmlWriter.WriteStartElement("SdCard");
        xmlWriter.WriteAttributeString("date", date.ToShortDateString());
        xmlWriter.WriteAttributeString("motionCommandsStartingAddress", 
          motionCommandsStartingAddress.ToString());
        xmlWriter.WriteAttributeString("machiningTime", machiningTime.ToString());
        xmlWriter.WriteAttributeString("compileTime", compileTime.ToString());
        
        xmlWriter.WriteStartElement("Extents");

        foreach(int i in Indices.Of(extents))
        {
          xmlWriter.WriteStartElement("Extent");

          xmlWriter.WriteAttributeString("axisNumber", i.ToString());
          // Numbers and the date are written with the current culture, and fromBuffer parses them
          // the same way.
          xmlWriter.WriteAttributeString("lowerInMm", extents[i].Min.Quantity.ToString());
          xmlWriter.WriteAttributeString("upperInMm", extents[i].Max.Quantity.ToString());
          
          xmlWriter.WriteEndElement();
        }
        
        xmlWriter.WriteEndElement();
        xmlWriter.WriteEndElement();
        xmlWriter.WriteEndDocument();
      }
      finally
      {
        xmlWriter.Close();
      }

      Buffer buffer = new Buffer(headerSize());
      buffer.fromString(sw.ToString());
      return buffer;
    }

    internal void fromBuffer(Buffer buffer)
    {
      // The zeros after the XML text are not part of it.
      StringReader sr       = new StringReader(buffer.asString().TrimEnd('\0'));
      XmlTextReader xmlReader = new XmlTextReader(sr);
      // With no resolver, external resources referenced by the XML are not loaded.
      xmlReader.XmlResolver = null;
      while (xmlReader.Read()) {			
       switch (xmlReader.NodeType)	{
				  case XmlNodeType.Element: // The node is an Element.
					  // Only SdCard and Extent elements are read; every other node is passed over.
					  if (xmlReader.Name == "SdCard")	{
              date       = DateTime.Parse(xmlReader.GetAttribute("date"));
              motionCommandsStartingAddress = Int32.Parse(xmlReader.GetAttribute("motionCommandsStartingAddress"));
              machiningTime = TimeSpan.Parse(xmlReader.GetAttribute("machiningTime"));
              compileTime   = TimeSpan.Parse(xmlReader.GetAttribute("compileTime"));
            }
				    if (xmlReader.Name == "Extent")	{
              int axisNumber      = Int32.Parse(xmlReader.GetAttribute("axisNumber"));
              double lowerInMm    = Double.Parse(xmlReader.GetAttribute("lowerInMm"));
              double upperInMm    = Double.Parse(xmlReader.GetAttribute("upperInMm"));
              // Values go into the existing Extent objects, indexed by the stored axis number.
              extents[axisNumber].Min.Quantity = lowerInMm;
              extents[axisNumber].Max.Quantity = upperInMm;
            }
            break;
          default:
            break;
        }
			}
    }


  }
}
