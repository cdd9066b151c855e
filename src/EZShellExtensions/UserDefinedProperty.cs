namespace LogicNP.EZShellExtensions {

	public class UserDefinedProperty : Property {

		internal string descriptionText;
		internal string labelValue;
		internal bool allowMultiple;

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
