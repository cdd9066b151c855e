namespace LogicNP.EZShellExtensions {

	/// <summary>
	/// A property the extension defines itself. Its identity is the canonical name, which is stored
	/// in the inherited canonicalText.
	/// </summary>
	public class UserDefinedProperty : Property {

		internal string descriptionText;
		internal string labelValue;
		internal bool allowMultiple;

		/// <summary>
		/// Creates a property that the extension defines itself.
		/// </summary>
		/// <param name="canonicalName">The canonical name of the property (e.g. "MyCompany.Document.WordCount").</param>
		public UserDefinedProperty(string canonicalName) {

			canonicalText = canonicalName;
		}

		/// <summary>
		/// These properties store the assigned value as given, with no validation.
		/// </summary>
		public string Description {

			get{ return descriptionText; }
			set { descriptionText = value; }
		}

		public string LabelText {

			get{ return labelValue; }
			set { labelValue = value; }
		}

		public bool AllowMultipleValues {

			get { return allowMultiple; }
			set { allowMultiple = value; }
		}
	}
}
