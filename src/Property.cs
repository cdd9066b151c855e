using System;

namespace LogicNP.EZShellExtensions {

	/// <summary>
	/// The base class of all property types.
	/// </summary>
	public abstract class Property {

		internal bool HasFixedPid;
		internal Guid formatId;
		internal int propertyId;
		internal string canonicalText;
		/// <summary>
		/// Starts true, so a property stays visible unless internal code clears it.
		/// </summary>
		internal bool isVisible = true;

		/// <summary>
		/// Protected, so only derived property types can be created.
		/// </summary>
		protected Property() {
		}

		/// <summary>
		/// The canonical name of the property.
		/// </summary>
		public string CanonicalName {

			get { return canonicalText; }
		}

		/// <summary>
		/// The property set identifier.
		/// </summary>
		public Guid FmtID {

			get { return formatId; }
		}

		/// <summary>
		/// The property identifier.
		/// </summary>
		public int PID {

			get { return propertyId; }
		}
	}
}
