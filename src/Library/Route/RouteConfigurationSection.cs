/*
 * Exposes the RouteConfiguration section as typed properties: the extend attribute as a plain
 * string and the nested Constraints element as a collection of constraints keyed by name.
 */
namespace MvcEnterprise.Library.Route
{
    using System.Configuration;

    /// <summary>
    /// Web.config 中的 RouteConfiguration 节
    /// </summary>
    public class RouteConfigurationSection : ConfigurationSection
    {
        /// <summary>
        /// 网址扩展名，如 .html；空为无扩展名
        /// </summary>
        [ConfigurationProperty("extend")]
        public string Extend
        {
            get
            {
                return (string)this["extend"];
            }

            set
            {
                this["extend"] = value;
            }
        }

        /// <summary>
        /// 路由约束列表 &lt;Constraints&gt;&lt;Constraint name="…"/&gt;&lt;/Constraints&gt;
        /// </summary>
        [ConfigurationProperty("Constraints")]
        public ConstraintCollection Constraints
        {
            get
            {
                // The configuration system creates this element itself, so the property has no
                // setter and entries are changed through the collection's own indexer.
                return (ConstraintCollection)this["Constraints"];
            }
        }
    }
}
