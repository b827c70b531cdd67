// Stand-in for the licensing vendor's core (ZaltaVex.Licensing.v5): the limit tree of a licence and its XML form.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml;

namespace ZaltaVex.Licensing.v5 {
	public enum LicenseSaveType {
		Unsigned,
		Signed
	}

	public enum UseLimitType {
		Independent,
		Shared
	}

	/// <summary>
	/// Design-time metadata: the editor that edits a limit.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class LimitEditorAttribute : Attribute {
		public LimitEditorAttribute(string typeName) {
			this.TypeName = typeName;
		}

		public string TypeName { get; private set; }

		public string Category { get; set; }

		public string IconResource { get; set; }
	}

	/// <summary>
	/// A node of a licence's limit tree. XML form: &lt;Limit type="..." nickname="..."&gt; with the limit's own attributes and elements, then its child limits.
	/// </summary>
	[Serializable]
	public abstract class Limit : INotifyPropertyChanged {
		private LimitCollection _limits;
		private string _nickname;

		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		public virtual string Description {
			get { return this.Name; }
		}

		public virtual string Name {
			get { return this.GetType().Name; }
		}

		public virtual string QualifiedTypeName {
			get { return this.GetType().AssemblyQualifiedName; }
		}

		public string Nickname {
			get { return this._nickname; }
			set {
				this.AssertNotReadOnly();
				this._nickname = value;
				this.OnChanged("Nickname");
			}
		}

		public LimitCollection Limits {
			get {
				if (this._limits == null) {
					this._limits = new LimitCollection(this, null);
				}
				return this._limits;
			}
		}

		public Limit Parent { get; internal set; }

		internal SecureLicense OwnerLicense { get; set; }

		/// <summary>
		/// Gets the licence this limit belongs to, or null.
		/// </summary>
		public SecureLicense License {
			get { return this.Parent != null ? this.Parent.License : this.OwnerLicense; }
		}

		/// <summary>
		/// Validates this limit. The stand-in core licenses nothing: a limit that does not decide for itself refuses.
		/// </summary>
		public virtual ValidationResult Validate(SecureLicenseContext context) {
			if (context == null) {
				throw new ArgumentNullException("context");
			}
			return context.ReportError(new ValidationRecord("E_NotLicensed", this, null, ErrorSeverity.Fatal, this.Name));
		}

		protected void AssertNotReadOnly() {
			if (this.License != null && this.License.IsReadOnly) {
				throw new SecureLicenseException("E_ReadOnlyLimit", null, ErrorSeverity.Error);
			}
		}

		protected void OnChanged(string propertyName) {
			if (this.PropertyChanged != null) {
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Writes this limit as a &lt;Limit&gt; element.
		/// </summary>
		public void SaveToXml(XmlWriter writer, LicenseSaveType signing) {
			if (writer == null) {
				throw new ArgumentNullException("writer");
			}
			writer.WriteStartElement("Limit");
			writer.WriteAttributeString("type", this.QualifiedTypeName);
			if (this._nickname != null) {
				writer.WriteAttributeString("nickname", this._nickname);
			}
			if (this.WriteToXml(writer, signing)) {
				foreach (Limit child in this.Limits) {
					child.SaveToXml(writer, signing);
				}
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Reads this limit from the &lt;Limit&gt; element at the reader, and moves past it.
		/// </summary>
		public bool LoadFromXml(XmlReader reader) {
			if (reader == null) {
				throw new ArgumentNullException("reader");
			}
			reader.MoveToContent();
			this._nickname = reader.GetAttribute("nickname");
			bool empty = reader.IsEmptyElement;
			bool read = this.ReadFromXml(reader);
			if (empty) {
				reader.Read();
			}
			return read;
		}

		protected virtual bool WriteToXml(XmlWriter writer, LicenseSaveType signing) {
			return true;
		}

		protected virtual bool ReadFromXml(XmlReader reader) {
			return this.ReadChildLimits(reader);
		}

		/// <summary>
		/// Reads the child &lt;Limit&gt; element at the reader, creating the limit from its type, and adds it.
		/// </summary>
		protected bool ReadChildLimit(XmlReader reader) {
			Type type = Type.GetType(reader.GetAttribute("type") ?? string.Empty, false);
			if (type == null || !typeof(Limit).IsAssignableFrom(type)) {
				reader.Skip();
				return false;
			}
			Limit child = (Limit)Activator.CreateInstance(type);
			if (!child.LoadFromXml(reader)) {
				return false;
			}
			this.Limits.Add(child);
			return true;
		}

		/// <summary>
		/// Reads the child limits of the element at the reader, and moves past its end.
		/// </summary>
		protected bool ReadChildLimits(XmlReader reader) {
			if (reader.IsEmptyElement) {
				return true;
			}
			reader.Read();
			while (!reader.EOF) {
				reader.MoveToContent();
				if (!reader.IsStartElement()) {
					reader.Read();
					break;
				}
				if (reader.Name == "Limit") {
					if (!this.ReadChildLimit(reader)) {
						return false;
					}
				}
				else {
					reader.Skip();
				}
			}
			return true;
		}
	}

	public class LimitCollection : Collection<Limit> {
		private readonly Limit _owner;
		private readonly SecureLicense _license;

		internal LimitCollection(Limit owner, SecureLicense license) {
			this._owner = owner;
			this._license = license;
		}

		/// <summary>
		/// Gets the limit whose nickname or name is the given id, searching the whole tree; null if none.
		/// </summary>
		public Limit this[string id] {
			get {
				foreach (Limit limit in this) {
					if (limit.Nickname == id || limit.Name == id) {
						return limit;
					}
					Limit found = limit.Limits[id];
					if (found != null) {
						return found;
					}
				}
				return null;
			}
		}

		public Limit FindLimitByType(Type type, bool recursive) {
			foreach (Limit limit in this) {
				if (type.IsInstanceOfType(limit)) {
					return limit;
				}
				if (recursive) {
					Limit found = limit.Limits.FindLimitByType(type, true);
					if (found != null) {
						return found;
					}
				}
			}
			return null;
		}

		protected override void InsertItem(int index, Limit item) {
			if (item == null) {
				throw new ArgumentNullException("item");
			}
			item.Parent = this._owner;
			item.OwnerLicense = this._license;
			base.InsertItem(index, item);
		}

		protected override void RemoveItem(int index) {
			this[index].Parent = null;
			this[index].OwnerLicense = null;
			base.RemoveItem(index);
		}
	}

	/// <summary>
	/// Counts uses of a licensed thing.
	/// </summary>
	[Serializable]
	public class UseLimit : Limit {
		public int Uses { get; set; }

		public UseLimitType UseLimitType { get; set; }

		public bool AutoUseOnValidate { get; set; }

		public bool CanExtend { get; set; }

		public bool CanExtendByCode { get; set; }

		protected override bool WriteToXml(XmlWriter writer, LicenseSaveType signing) {
			writer.WriteAttributeString("uses", this.Uses.ToString());
			writer.WriteAttributeString("useLimitType", this.UseLimitType.ToString());
			writer.WriteAttributeString("autoUseOnValidate", this.AutoUseOnValidate ? "true" : "false");
			writer.WriteAttributeString("canExtend", this.CanExtend ? "true" : "false");
			writer.WriteAttributeString("canExtendByCode", this.CanExtendByCode ? "true" : "false");
			return true;
		}

		protected override bool ReadFromXml(XmlReader reader) {
			string att = reader.GetAttribute("uses");
			this.Uses = att != null ? Int32.Parse(att) : 0;
			att = reader.GetAttribute("useLimitType");
			this.UseLimitType = att != null ? (UseLimitType)Enum.Parse(typeof(UseLimitType), att) : UseLimitType.Independent;
			this.AutoUseOnValidate = reader.GetAttribute("autoUseOnValidate") == "true";
			this.CanExtend = reader.GetAttribute("canExtend") == "true";
			this.CanExtendByCode = reader.GetAttribute("canExtendByCode") == "true";
			return base.ReadFromXml(reader);
		}
	}

	/// <summary>
	/// The limit that measures a trial's time.
	/// </summary>
	[Serializable]
	public abstract class TimeMonitorLimit : Limit {
		public abstract TimeSpan TimeRemaining { get; }
	}
}
