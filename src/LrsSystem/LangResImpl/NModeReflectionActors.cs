using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace QUADATO.Harness.Common.LrsSystem.LangResImpl
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4016")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "QUADATO.Harness.Core.LangRes.Recipe")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "QUADATO.Harness.Core.LangRes.Recipe", IsNullable = false)]
    public class Recipe
    {
        protected static XmlSerializer recipeSerializer = new XmlSerializer(typeof(Recipe), typeof(Recipe).GetNestedTypes());
        private Step[] stepField;

        [System.Xml.Serialization.XmlElementAttribute("Step")]
        public Step[] Step
        {
            get
            {
                return this.stepField;
            }
            set
            {
                this.stepField = value;
            }
        }

        private static Recipe _defaultRecipe = Load(QUADATO.Harness.Common.Properties.Resources.DefaultRecipe);
        public static Recipe DefaultRecipe { get { return _defaultRecipe; } }

        public static Recipe Load(TextReader xmlSource)
        {
            return (Recipe)recipeSerializer.Deserialize(xmlSource);
        }

        public static Recipe Load(string xmlText)
        {
            return Load(new StringReader(xmlText));
        }

        public void MergeWith(Recipe other)
        {
            // A recipe without Step elements deserializes with a null array.
            Step = (other.Step ?? new Step[0]).Union(Step ?? new Step[0]).ToArray();
        }
    }
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4016")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "QUADATO.Harness.Core.LangRes.Recipe")]
    public class Step: System.IComparable<Step>, System.IEquatable<Step>
    {
        public const string CLASSNAME_ATTR_NAME = "ClassName";
        public int CompareTo(Step other)
        {
            return ClassName.CompareTo(other.ClassName);
        }

        public bool Equals(Step other)
        {
            if (object.ReferenceEquals(other, null)) return false;
            if (object.ReferenceEquals(this, other)) return true;
            return string.Equals(this.classNameField, other.classNameField);
        }

        public override bool Equals(System.Object obj)
        {
            if (obj == null) return false;
            if (object.ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((Step)obj);
        }

        public override int GetHashCode()
        {
            return (this.classNameField != null ? this.classNameField.GetHashCode() : 0);
        }

        public static bool operator ==(Step left, Step right)
        {
            return object.Equals(left, right);
        }

        public static bool operator !=(Step left, Step right)
        {
            return !object.Equals(left, right);
        }
        private DefinitionString[] definitionField;
        private string classNameField;

        [System.Xml.Serialization.XmlElementAttribute("Definition")]
        public DefinitionString[] Definition
        {
            get
            {
                return this.definitionField;
            }
            set
            {
                this.definitionField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ClassName
        {
            get
            {
                return this.classNameField;
            }
            set
            {
                this.classNameField = value;
            }
        }
    }
}
