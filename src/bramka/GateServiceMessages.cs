namespace EDEKDLL.bramka
{
	using System.CodeDom.Compiler;
	using System.Diagnostics;
	using System.Web.Services;
	using System.ComponentModel;
	using System.Web.Services.Protocols;
	using System;
	using System.Xml.Serialization;

	[GeneratedCodeAttribute("System.Xml", "4.0.30319.34230")]
	[SerializableAttribute()]
	[DebuggerStepThroughAttribute()]
	[DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "https://bramka.e-deklaracje.mf.gov.pl/xsd")]
	public class sendUnsignDocumentResponse
	{

		private string refIdField;

		private int statusField;

		private string statusOpisField;

		public string refId
		{
			get
			{
				return this.refIdField;
			}
			set
			{
				this.refIdField = value;
			}
		}

		public int status
		{
			get
			{
				return this.statusField;
			}
			set
			{
				this.statusField = value;
			}
		}

		public string statusOpis
		{
			get
			{
				return this.statusOpisField;
			}
			set
			{
				this.statusOpisField = value;
			}
		}
	}

	[GeneratedCodeAttribute("System.Xml", "4.0.30319.34230")]
	[SerializableAttribute()]
	[DebuggerStepThroughAttribute()]
	[DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "https://bramka.e-deklaracje.mf.gov.pl/xsd")]
	public class sendDocument
	{

		private byte[] documentField;

		[System.Xml.Serialization.XmlElementAttribute(DataType = "base64Binary")]
		public byte[] document
		{
			get
			{
				return this.documentField;
			}
			set
			{
				this.documentField = value;
			}
		}
	}

	[GeneratedCodeAttribute("System.Xml", "4.0.30319.34230")]
	[SerializableAttribute()]
	[DebuggerStepThroughAttribute()]
	[DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "https://bramka.e-deklaracje.mf.gov.pl/xsd")]
	public class sendUnsignDocument
	{
		private byte[] documentField;
		private sendUnsignDocumentLanguage languageField;
		private bool languageFieldSpecified;
		private sendUnsignDocumentSignatureType signatureTypeField;
		private bool signatureTypeFieldSpecified;

		[System.Xml.Serialization.XmlElementAttribute(DataType = "base64Binary")]
		public byte[] document
		{
			get
			{
				return this.documentField;
			}
			set
			{
				this.documentField = value;
			}
		}

		public sendUnsignDocumentLanguage language
		{
			get
			{
				return this.languageField;
			}
			set
			{
				this.languageField = value;
			}
		}

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool languageSpecified
		{
			get
			{
				return this.languageFieldSpecified;
			}
			set
			{
				this.languageFieldSpecified = value;
			}
		}

		public sendUnsignDocumentSignatureType signatureType
		{
			get
			{
				return this.signatureTypeField;
			}
			set
			{
				this.signatureTypeField = value;
			}
		}

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool signatureTypeSpecified
		{
			get
			{
				return this.signatureTypeFieldSpecified;
			}
			set
			{
				this.signatureTypeFieldSpecified = value;
			}
		}
	}

	[GeneratedCodeAttribute("System.Xml", "4.0.30319.34230")]
	[SerializableAttribute()]
	[DebuggerStepThroughAttribute()]
	[DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "https://bramka.e-deklaracje.mf.gov.pl/xsd")]
	public class sendDocumentWithAttachmentResponse
	{

		private string refIdField;

		private int statusField;

		private string statusOpisField;

		public string refId
		{
			get
			{
				return this.refIdField;
			}
			set
			{
				this.refIdField = value;
			}
		}

		public int status
		{
			get
			{
				return this.statusField;
			}
			set
			{
				this.statusField = value;
			}
		}

		public string statusOpis
		{
			get
			{
				return this.statusOpisField;
			}
			set
			{
				this.statusOpisField = value;
			}
		}
	}

	[GeneratedCodeAttribute("System.Xml", "4.0.30319.34230")]
	[SerializableAttribute()]
	[DebuggerStepThroughAttribute()]
	[DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "https://bramka.e-deklaracje.mf.gov.pl/xsd")]
	public class sendDocumentWithAttachment
	{

		private byte[] attachmentField;

		private byte[] documentField;

		[System.Xml.Serialization.XmlElementAttribute(DataType = "base64Binary")]
		public byte[] attachment
		{
			get
			{
				return this.attachmentField;
			}
			set
			{
				this.attachmentField = value;
			}
		}

		[System.Xml.Serialization.XmlElementAttribute(DataType = "base64Binary")]
		public byte[] document
		{
			get
			{
				return this.documentField;
			}
			set
			{
				this.documentField = value;
			}
		}
	}

	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.33440")]
	public delegate void sendDocumentCompletedEventHandler(object sender, sendDocumentCompletedEventArgs e);

	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.33440")]
	[DebuggerStepThroughAttribute()]
	[DesignerCategoryAttribute("code")]
	public class sendDocumentCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
	{
		private object[] results;

		internal sendDocumentCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState)
			:
				base(exception, cancelled, userState)
		{
			this.results = results;
		}

		public sendDocumentResponse Result
		{
			get
			{
				this.RaiseExceptionIfNecessary();
				return ((sendDocumentResponse)(this.results[0]));
			}
		}
	}

	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.33440")]
	public delegate void sendUnsignDocumentCompletedEventHandler(object sender, sendUnsignDocumentCompletedEventArgs e);

	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.33440")]
	[DebuggerStepThroughAttribute()]
	[DesignerCategoryAttribute("code")]
	public class sendUnsignDocumentCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
	{
		private object[] results;

		internal sendUnsignDocumentCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState)
			:
				base(exception, cancelled, userState)
		{
			this.results = results;
		}

		public sendUnsignDocumentResponse Result
		{
			get
			{
				this.RaiseExceptionIfNecessary();
				return ((sendUnsignDocumentResponse)(this.results[0]));
			}
		}
	}

	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.33440")]
	public delegate void sendDocumentWithAttachmentCompletedEventHandler(object sender, sendDocumentWithAttachmentCompletedEventArgs e);

	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.33440")]
	[DebuggerStepThroughAttribute()]
	[DesignerCategoryAttribute("code")]
	public class sendDocumentWithAttachmentCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
	{
		private object[] results;

		internal sendDocumentWithAttachmentCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState)
			:
				base(exception, cancelled, userState)
		{
			this.results = results;
		}

		public sendDocumentWithAttachmentResponse Result
		{
			get
			{
				this.RaiseExceptionIfNecessary();
				return ((sendDocumentWithAttachmentResponse)(this.results[0]));
			}
		}
	}

	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.33440")]
	public delegate void requestUPOCompletedEventHandler(object sender, requestUPOCompletedEventArgs e);

	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.33440")]
	[DebuggerStepThroughAttribute()]
	[DesignerCategoryAttribute("code")]
	public class requestUPOCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
	{
		private object[] results;

		internal requestUPOCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState)
			:
				base(exception, cancelled, userState)
		{
			this.results = results;
		}

		public requestUPOResponse Result
		{
			get
			{
				this.RaiseExceptionIfNecessary();
				return ((requestUPOResponse)(this.results[0]));
			}
		}
	}

	[GeneratedCodeAttribute("System.Xml", "4.0.30319.34230")]
	[SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "https://bramka.e-deklaracje.mf.gov.pl/xsd")]
	public enum sendUnsignDocumentLanguage
	{

		de,

		en,

		pl,
	}

	[GeneratedCodeAttribute("System.Xml", "4.0.30319.34230")]
	[SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "https://bramka.e-deklaracje.mf.gov.pl/xsd")]
	public enum sendUnsignDocumentSignatureType
	{

		PIT,

		MPO,
	}

	[GeneratedCodeAttribute("System.Xml", "4.0.30319.34230")]
	[SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "https://bramka.e-deklaracje.mf.gov.pl/xsd")]
	public enum requestUPOLanguage
	{

		de,

		en,

		pl,
	}
}
