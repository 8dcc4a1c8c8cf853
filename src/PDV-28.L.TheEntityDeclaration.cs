/// <summary>
/// Represents an entity declaration node whose NotationName and NodeValue are settable. Its
/// identifier, encoding and version properties are read-only, and because the class is sealed and
/// only CloneNode writes those fields, they stay null unless copied from another entity.
/// </summary>
[P("Entity")]
internal sealed class XmlEntity : iR
{
	/// <summary>
	/// Creates an entity with an empty name, and the base receives the Entity node kind with no
	/// element flags.
	/// </summary>
	public XmlEntity(ConfigSource source) : this(source, string.Empty)
	{
	}

	public XmlEntity(ConfigSource source, string name) : base(source, name, QC.Entity, ElementFlags.None)
	{
	}

	[P("publicId")]
	public string PublicId
	{
		get
		{
			return this.publicId;
		}
	}

	[P("systemId")]
	public string SystemId
	{
		get
		{
			return this.systemId;
		}
	}

	[P("notationName")]
	public string NotationName
	{
		get
		{
			return this.notationName;
		}
		set
		{
			this.notationName = value;
		}
	}

	[P("inputEncoding")]
	public string InputEncoding
	{
		get
		{
			return this.inputEncoding;
		}
	}

	[P("xmlEncoding")]
	public string XmlEncoding
	{
		get
		{
			return this.xmlEncoding;
		}
	}

	[P("xmlVersion")]
	public string XmlVersion
	{
		get
		{
			return this.xmlVersion;
		}
	}

	[P("textContent")]
	public override string TextContent
	{
		// Only the setter is overridden and passes the text to the base class, so reads fall
		// through to the inherited getter.
		set
		{
			base.c0FgZ(value);
		}
	}

	[P("nodeValue")]
	public override string NodeValue
	{
		get
		{
			return this.nodeValue;
		}
		set
		{
			this.nodeValue = value;
		}
	}

	public override iR CloneNode(ConfigSource source, bool deep)
	{
		XmlEntity entity = new XmlEntity(source, base.c0Fgu());
		// The base state is copied first, following the deep flag, and only then are this entity's
		// own string fields copied onto the new node.
		base.Z(entity, source, deep);
		entity.xmlEncoding = this.xmlEncoding;
		entity.xmlVersion = this.xmlVersion;
		entity.systemId = this.systemId;
		entity.publicId = this.publicId;
		entity.inputEncoding = this.inputEncoding;
		entity.notationName = this.notationName;
		return entity;
	}

	private string publicId;

	private string systemId;

	private string notationName;

	private string inputEncoding;

	private string xmlVersion;

	private string xmlEncoding;

	private string nodeValue;
}
