/*
 * Row types for the two menu tables, each an integer key and a URL; the admin row adds nothing.
 */
namespace MvcEnterprise.Models.DataSet1
{
    /// <summary>
    /// 菜单表的一行：主键和网址
    /// </summary>
    public class MenusSortRow
    {
        public long Id { get; set; }

        public string Url { get; set; }
    }

    /// <summary>
    /// 后台菜单表的一行：主键和网址
    /// </summary>
    public class AdminMenusSortRow : MenusSortRow
    {
    }
}
