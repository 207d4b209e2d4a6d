namespace Unity.Licensing.EntitlementResolver.ActivationLicenseFile.Xml.Schema
{
    using System.Xml.Serialization;
    using System.Xml.Schema;
    using System;
    using System.Diagnostics;
    
    
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute("root", Namespace="", AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "2.0.349.0")]
    [System.Xml.Serialization.XmlRootAttribute("root", Namespace="")]
    public class Root
    {
        
        private StringValue timeStampField;
        
        private StringValue timeStamp2Field;
        
        private SystemInfo systemInfoField;
        
        private License licenseField;
        
        private SignatureType signatureField;
        
        [System.Xml.Serialization.XmlElementAttribute("TimeStamp")]
        public StringValue TimeStamp
        {
            get
            {
                return this.timeStampField;
            }
            set
            {
                this.timeStampField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("TimeStamp2")]
        public StringValue TimeStamp2
        {
            get
            {
                return this.timeStamp2Field;
            }
            set
            {
                this.timeStamp2Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("SystemInfo")]
        public SystemInfo SystemInfo
        {
            get
            {
                return this.systemInfoField;
            }
            set
            {
                this.systemInfoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("License")]
        public License License
        {
            get
            {
                return this.licenseField;
            }
            set
            {
                this.licenseField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Signature", Namespace="http://www.w3.org/2000/09/xmldsig#")]
        public SignatureType Signature
        {
            get
            {
                return this.signatureField;
            }
            set
            {
                this.signatureField = value;
            }
        }
    }
    
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute("StringValue", Namespace="")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "2.0.349.0")]
    public class StringValue
    {
        
        private string valueField;
        
        [System.Xml.Serialization.XmlAttributeAttribute("Value")]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }
    
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute("License", Namespace="")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "2.0.349.0")]
    public class License
    {
        
        private StringValue machineIDField;
        
        private ContextWithoutDates contextField;

        private StringValue unityVersionField;
        
        private StringValue serialHashField;
        
        private StringValue developerDataField;

        private StringValue serialMaskedField;

        private DateTimeValue startDateField;
        
        private DateTimeValue stopDateField;
        
        private DateTimeValue updateDateField;
        
        private DateTimeValue initialActivationDateField;

        private StringValue licenseVersionField;
            
        private StringValue clientProvidedVersionField;

        private StringValue alwaysOnlineField;

        private BooleanValue noHardwareCheckField;

        private string idField;

        [XmlIgnoreAttribute()]
        private System.Collections.ObjectModel.Collection<Binding> machineBindingsField;

        [XmlIgnoreAttribute()]
        private System.Collections.ObjectModel.Collection<IntValue> featuresField;

        [XmlIgnoreAttribute()]
        private System.Collections.ObjectModel.Collection<Entitlement> entitlementsField;

        public License()
        {
            this.machineBindingsField = new System.Collections.ObjectModel.Collection<Binding>();
            this.featuresField = new System.Collections.ObjectModel.Collection<IntValue>();
            this.entitlementsField = new System.Collections.ObjectModel.Collection<Entitlement>();
        }
        
        [System.Xml.Serialization.XmlElementAttribute("MachineID")]
        public StringValue MachineID
        {
            get
            {
                return this.machineIDField;
            }
            set
            {
                this.machineIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Context")]
        public ContextWithoutDates Context
        {
            get
            {
                return this.contextField;
            }
            set
            {
                this.contextField = value;
            }
        }

        [XmlArrayItemAttribute("Binding")]
        [System.Xml.Serialization.XmlArrayAttribute("MachineBindings")]
        public System.Collections.ObjectModel.Collection<Binding> MachineBindings
        {
            get
            {
                return this.machineBindingsField;
            }
            private set
            {
                this.machineBindingsField = value;
            }
        }

        [XmlIgnoreAttribute()]
        public bool MachineBindingsSpecified
        {
            get
            {
                return this.MachineBindings.Count != 0;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("UnityVersion")]
        public StringValue UnityVersion
        {
            get
            {
                return this.unityVersionField;
            }
            set
            {
                this.unityVersionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("SerialHash")]
        public StringValue SerialHash
        {
            get
            {
                return this.serialHashField;
            }
            set
            {
                this.serialHashField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayAttribute("Features")]
        [XmlArrayItemAttribute("Feature")]
        public System.Collections.ObjectModel.Collection<IntValue> Features
        {
            get
            {
                return this.featuresField;
            }
            private set
            {
                this.featuresField = value;
            }
        }

        [XmlIgnoreAttribute()]
        public bool FeaturesSpecified
        {
            get
            {
                return this.Features.Count != 0;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("DeveloperData")]
        public StringValue DeveloperData
        {
            get
            {
                return this.developerDataField;
            }
            set
            {
                this.developerDataField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("SerialMasked")]
        public StringValue SerialMasked
        {
            get
            {
                return this.serialMaskedField;
            }
            set
            {
                this.serialMaskedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("StartDate")]
        public DateTimeValue StartDate
        {
            get
            {
                return this.startDateField;
            }
            set
            {
                this.startDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("StopDate")]
        public DateTimeValue StopDate
        {
            get
            {
                return this.stopDateField;
            }
            set
            {
                this.stopDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("UpdateDate")]
        public DateTimeValue UpdateDate
        {
            get
            {
                return this.updateDateField;
            }
            set
            {
                this.updateDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("InitialActivationDate")]
        public DateTimeValue InitialActivationDate
        {
            get
            {
                return this.initialActivationDateField;
            }
            set
            {
                this.initialActivationDateField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("LicenseVersion")]
        public StringValue LicenseVersion
        {
            get
            {
                return this.licenseVersionField;
            }
            set
            {
                this.licenseVersionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ClientProvidedVersion")]
        public StringValue ClientProvidedVersion
        {
            get
            {
                return this.clientProvidedVersionField;
            }
            set
            {
                this.clientProvidedVersionField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("AlwaysOnline")]
        public StringValue AlwaysOnline
        {
            get
            {
                return this.alwaysOnlineField;
            }
            set
            {
                this.alwaysOnlineField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayAttribute("Entitlements")]
        [XmlArrayItemAttribute("Entitlement")]
        public System.Collections.ObjectModel.Collection<Entitlement> Entitlements
        {
            get
            {
                return this.entitlementsField;
            }
            private set
            {
                this.entitlementsField = value;
            }
        }

        [XmlIgnoreAttribute()]
        public bool EntitlementsSpecified
        {
            get
            {
                return Entitlements.Count != 0;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("NoHardwareCheck")]
        public BooleanValue NoHardwareCheck
        {
            get
            {
                return this.noHardwareCheckField;
            }
            set
            {
                this.noHardwareCheckField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("id")]
        public string Id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }
    }
    
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute("ContextWithoutDates", Namespace="")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "2.0.349.0")]
    public class ContextWithoutDates
    {
        
        private System.Collections.ObjectModel.Collection<Identifier> identifiersField;
        
        public ContextWithoutDates()
        {
            this.identifiersField = new System.Collections.ObjectModel.Collection<Identifier>();
        }
        
        [XmlArrayItemAttribute("Identifier")]
        [System.Xml.Serialization.XmlArrayAttribute("Identifiers")]
        public System.Collections.ObjectModel.Collection<Identifier> Identifiers
        {
            get
            {
                return this.identifiersField;
            }
            private set
            {
                this.identifiersField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute("ContextWithoutDatesIdentifiers", Namespace="", AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "2.0.349.0")]
    public class ContextWithoutDatesIdentifiers
    {
        [XmlIgnoreAttribute()]
        private System.Collections.ObjectModel.Collection<Identifier> identifierField;

        public ContextWithoutDatesIdentifiers()
        {
            this.identifierField = new System.Collections.ObjectModel.Collection<Identifier>();
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Identifier")]
        public System.Collections.ObjectModel.Collection<Identifier> Identifier
        {
            get
            {
                return this.identifierField;
            }
            private set
            {
                this.identifierField = value;
            }
        }
    }
    
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute("Identifier", Namespace="")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "2.0.349.0")]
    public class Identifier
    {
        
        private string typeField;
        
        private string idField;
        
        [System.Xml.Serialization.XmlAttributeAttribute("Type")]
        public string Type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("Id")]
        public string Id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }
    }
    
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute("MachineBindings", Namespace="")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "2.0.349.0")]
    public class MachineBindings
    {
        
        private System.Collections.ObjectModel.Collection<Binding> bindingField;
        
        public MachineBindings()
        {
            this.bindingField = new System.Collections.ObjectModel.Collection<Binding>();
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Binding")]
        public System.Collections.ObjectModel.Collection<Binding> Binding
        {
            get
            {
                return this.bindingField;
            }
            private set
            {
                this.bindingField = value;
            }
        }
    }
    
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute("Binding", Namespace="")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "2.0.349.0")]
    public class Binding
    {
        
        private int keyField;
        
        private string valueField;
        
        [System.Xml.Serialization.XmlAttributeAttribute("Key")]
        public int Key
        {
            get
            {
                return this.keyField;
            }
            set
            {
                this.keyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("Value")]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }
    
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute("Features", Namespace="")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "2.0.349.0")]
    public class Features
    {
        private System.Collections.ObjectModel.Collection<IntValue> featureField;
        
        public Features()
        {
            this.featureField = new System.Collections.ObjectModel.Collection<IntValue>();
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Feature")]
        public System.Collections.ObjectModel.Collection<IntValue> Feature
        {
            get
            {
                return this.featureField;
            }
            private set
            {
                this.featureField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute("IntValue", Namespace="")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "2.0.349.0")]
    public class IntValue
    {
        
        private int valueField;

        private bool valueFieldSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute("Value")]
        public int Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ValueSpecified
        {
            get
            {
                return this.valueFieldSpecified;
            }
            set
            {
                this.valueFieldSpecified = value;
            }
        }
    }
    
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute("DateTimeValue", Namespace="")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "2.0.349.0")]
    public class DateTimeValue
    {
        
        private System.DateTime valueField;
        
        private bool valueFieldSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute("Value", DataType="dateTime")]
        public System.DateTime Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ValueSpecified
        {
            get
            {
                return this.valueFieldSpecified;
            }
            set
            {
                this.valueFieldSpecified = value;
            }
        }
    }
    
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute("LicenseEntitlements", Namespace="", AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "2.0.349.0")]
    public class LicenseEntitlements
    {
        
        private System.Collections.ObjectModel.Collection<Entitlement> entitlementField;
        
        public LicenseEntitlements()
        {
            this.entitlementField = new System.Collections.ObjectModel.Collection<Entitlement>();
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Entitlement")]
        public System.Collections.ObjectModel.Collection<Entitlement> Entitlement
        {
            get
            {
                return this.entitlementField;
            }
            private set
            {
                this.entitlementField = value;
            }
        }
    }
    
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute("Entitlement", Namespace="")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "2.0.349.0")]
    public class Entitlement
    {
        
        private string nsField;
        
        private string tagField;
        
        private string typeField;
        
        private string validToField;
        
        [System.Xml.Serialization.XmlAttributeAttribute("Ns")]
        public string Ns
        {
            get
            {
                return this.nsField;
            }
            set
            {
                this.nsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("Tag")]
        public string Tag
        {
            get
            {
                return this.tagField;
            }
            set
            {
                this.tagField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("Type")]
        public string Type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("ValidTo")]
        public string ValidTo
        {
            get
            {
                return this.validToField;
            }
            set
            {
                this.validToField = value;
            }
        }
    }
    
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute("BooleanValue", Namespace="")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "2.0.349.0")]
    public class BooleanValue
    {
        
        private bool valueField;
        
        private bool valueFieldSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute("Value")]
        public bool Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ValueSpecified
        {
            get
            {
                return this.valueFieldSpecified;
            }
            set
            {
                this.valueFieldSpecified = value;
            }
        }
    }
}
