namespace DeviceIntegrator.Devices.AccessServer.Remote;

[System.Serializable()]
[System.Diagnostics.DebuggerStepThrough()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
[System.Runtime.Serialization.DataContractAttribute(Name = "LockerInfo", Namespace = "http://schemas.datacontract.org/2004/07/ClubApp.SlimService")]
public class LockerInfo : System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
{
	[System.NonSerialized()]
	private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

	[System.Runtime.Serialization.OptionalFieldAttribute()]
	private string CardNumberField;

	[System.Runtime.Serialization.OptionalFieldAttribute()]
	private long LockerIdField;

	[System.Runtime.Serialization.OptionalFieldAttribute()]
	private long UserIdField;

	[global::System.ComponentModel.BrowsableAttribute(false)]
	public System.Runtime.Serialization.ExtensionDataObject ExtensionData
	{
		get
		{
			return extensionDataField;
		}
		set
		{
			extensionDataField = value;
		}
	}

	[System.Runtime.Serialization.DataMemberAttribute()]
	public string CardNumber
	{
		get
		{
			return CardNumberField;
		}
		set
		{
			if (object.ReferenceEquals(CardNumberField, value) != true)
			{
				CardNumberField = value;
				RaisePropertyChanged("CardNumber");
			}
		}
	}

	[System.Runtime.Serialization.DataMemberAttribute()]
	public long LockerId
	{
		get
		{
			return LockerIdField;
		}
		set
		{
			if (LockerIdField.Equals(value) != true)
			{
				LockerIdField = value;
				RaisePropertyChanged("LockerId");
			}
		}
	}

	[System.Runtime.Serialization.DataMemberAttribute()]
	public long UserId
	{
		get
		{
			return UserIdField;
		}
		set
		{
			if (UserIdField.Equals(value) != true)
			{
				UserIdField = value;
				RaisePropertyChanged("UserId");
			}
		}
	}

	public System.Nullable<System.DateTime> DateTo { get; set; }

	public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

	protected void RaisePropertyChanged(string propertyName)
	{
		System.ComponentModel.PropertyChangedEventHandler propertyChanged = PropertyChanged;
		if (propertyChanged != null)
		{
			propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}
	}
}

[System.Serializable()]
[System.Diagnostics.DebuggerStepThrough()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
[System.Runtime.Serialization.DataContractAttribute(Name = "KeyStatus", Namespace = "http://schemas.datacontract.org/2004/07/ClubApp.SlimService")]
public class KeyStatus : System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
{
	[System.NonSerialized()]
	private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

	[System.Runtime.Serialization.OptionalFieldAttribute()]
	private System.Nullable<long> AssignedLockerIdField;

	[System.Runtime.Serialization.OptionalFieldAttribute()]
	private string CardNumberField;

	[System.Runtime.Serialization.OptionalFieldAttribute()]
	private bool IsKeyField;

	[System.Runtime.Serialization.OptionalFieldAttribute()]
	private string NameField;

	[global::System.ComponentModel.BrowsableAttribute(false)]
	public System.Runtime.Serialization.ExtensionDataObject ExtensionData
	{
		get
		{
			return extensionDataField;
		}
		set
		{
			extensionDataField = value;
		}
	}

	[System.Runtime.Serialization.DataMemberAttribute()]
	public System.Nullable<long> AssignedLockerId
	{
		get
		{
			return AssignedLockerIdField;
		}
		set
		{
			if ((AssignedLockerIdField.Equals(value) != true))
			{
				AssignedLockerIdField = value;
				RaisePropertyChanged("AssignedLockerId");
			}
		}
	}

	[System.Runtime.Serialization.DataMemberAttribute()]
	public string CardNumber
	{
		get
		{
			return CardNumberField;
		}
		set
		{
			if (!ReferenceEquals(CardNumberField, value))
			{
				CardNumberField = value;
				RaisePropertyChanged("CardNumber");
			}
		}
	}

	[System.Runtime.Serialization.DataMemberAttribute()]
	public bool IsKey
	{
		get
		{
			return IsKeyField;
		}
		set
		{
			if (IsKeyField.Equals(value) != true)
			{
				IsKeyField = value;
				RaisePropertyChanged("IsKey");
			}
		}
	}

	[System.Runtime.Serialization.DataMemberAttribute()]
	public string Name
	{
		get
		{
			return NameField;
		}
		set
		{
			if (!ReferenceEquals(NameField, value))
			{
				NameField = value;
				RaisePropertyChanged("Name");
			}
		}
	}

	public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

	protected void RaisePropertyChanged(string propertyName)
	{
		System.ComponentModel.PropertyChangedEventHandler propertyChanged = PropertyChanged;
		if (propertyChanged != null)
			propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
	}
}

[System.Serializable()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
[System.Runtime.Serialization.DataContractAttribute(Name = "EnrollFingerprintResult", Namespace = "http://schemas.datacontract.org/2004/07/ClubApp.SlimService.Devices")]
public class EnrollFingerprintResult : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
{
	[System.NonSerializedAttribute()]
	private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

	[System.Runtime.Serialization.OptionalFieldAttribute()]
	private string errorMessageField;

	[System.Runtime.Serialization.OptionalFieldAttribute()]
	private byte[] fingerprintField;

	[System.Runtime.Serialization.OptionalFieldAttribute()]
	private int qualityField;

	[System.Runtime.Serialization.OptionalFieldAttribute()]
	private EnrollFingerprintEnum StatusField;

	[global::System.ComponentModel.BrowsableAttribute(false)]
	public System.Runtime.Serialization.ExtensionDataObject ExtensionData
	{
		get
		{
			return extensionDataField;
		}
		set
		{
			extensionDataField = value;
		}
	}

	[System.Runtime.Serialization.DataMemberAttribute()]
	public string ErrorMessage
	{
		get
		{
			return errorMessageField;
		}
		set
		{
			if ((object.ReferenceEquals(errorMessageField, value) != true))
			{
				errorMessageField = value;
				RaisePropertyChanged("ErrorMessage");
			}
		}
	}

	[System.Runtime.Serialization.DataMemberAttribute()]
	public byte[] Fingerprint
	{
		get
		{
			return fingerprintField;
		}
		set
		{
			if ((fingerprintField != value))
			{
				fingerprintField = value;
				RaisePropertyChanged("Fingerprint");
			}
		}
	}

	[System.Runtime.Serialization.DataMemberAttribute()]
	public int Quality
	{
		get
		{
			return qualityField;
		}
		set
		{
			if ((qualityField.Equals(value) != true))
			{
				qualityField = value;
				RaisePropertyChanged("Quality");
			}
		}
	}

	[System.Runtime.Serialization.DataMemberAttribute()]
	public EnrollFingerprintEnum Status
	{
		get
		{
			return StatusField;
		}
		set
		{
			if ((StatusField.Equals(value) != true))
			{
				StatusField = value;
				RaisePropertyChanged("Status");
			}
		}
	}

	public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

	protected void RaisePropertyChanged(string propertyName)
	{
		System.ComponentModel.PropertyChangedEventHandler propertyChanged = PropertyChanged;
		if ((propertyChanged != null))
		{
			propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}
	}
}
