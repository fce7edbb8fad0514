namespace MvcEnterprise.Library.Route
{
    using System.Configuration;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Represents a collection of <see cref="Constraint"/> instances.
    /// </summary>
    [ConfigurationCollection(typeof(Constraint), AddItemName = "Constraint", CollectionType = ConfigurationElementCollectionType.BasicMap)]
    [SuppressMessage("Microsoft.Maintainability", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix", Justification = "Naming this type of thing as a 'Collection' is appropriate and consistent with ASP.NET framework's naming guidelines.")]
    public class ConstraintCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// Gets the <see cref="Constraint"/> at <paramref name="index"/>.
        /// </summary>
        public Constraint this[int index]
        {
            get
            {
                return this.BaseGet(index) as Constraint;
            }

            set
            {
                // Any item already at the index is removed first, so the new one takes its slot
                // instead of pushing later items down.
                if (this.BaseGet(index) != null)
                {
                    this.BaseRemoveAt(index);
                }

                this.BaseAdd(index, value);
            }
        }

        /// <summary>
        /// Creates new instance of the <see cref="ConstraintCollection"/> class.
        /// </summary>
        /// <returns>
        /// A <see cref="ConfigurationElement"/> for <see cref="Constraint"/>.
        /// </returns>
        protected override ConfigurationElement CreateNewElement()
        {
            // Called by the configuration system for each <Constraint> element, the name set by
            // AddItemName above.
            return new Constraint();
        }

        /// <summary>
        /// Gets the key (which is the name for this configuration section)
        /// to uniquely identify this configuration section.
        /// </summary>
        /// <param name="element">
        /// The element.
        /// </param>
        /// <returns>
        /// The key value.
        /// </returns>
        protected override object GetElementKey(ConfigurationElement element)
        {
            // Items are keyed by Name, so each Constraint needs a distinct name within the
            // collection.
            return ((Constraint)element).Name;
        }
    }
}
