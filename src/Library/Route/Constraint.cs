/*
 * Maps one Constraint element of the route configuration section to a typed object; its required
 * name attribute is the key used to tell elements apart in the enclosing collection.
 */
namespace MvcEnterprise.Library.Route
{
    using System.Configuration;

    /// <summary>
    /// 路由约束 &lt;Constraint name="…"/&gt;，以 name 为键
    /// </summary>
    public class Constraint : ConfigurationElement
    {
        /// <summary>
        /// 约束名
        /// </summary>
        [ConfigurationProperty("name", IsRequired = true, IsKey = true)]
        public string Name
        {
            get
            {
                return (string)this["name"];
            }

            set
            {
                this["name"] = value;
            }
        }
    }
}
