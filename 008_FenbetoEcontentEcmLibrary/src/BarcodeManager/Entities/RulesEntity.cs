/*
 * Holds barcode rule data: each RulesEntity bundles an order, search type, argument, exception
 * flag and index fields, and RulesCollection lists them.
 */
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using System.Collections.Generic;

namespace Fenbeto.Econtent.Ecm.Library.BarcodeManager.Entities
{
  public class RulesEntity
  {
    public int Order { get; set; }
    public string SearchType { get; set; }
    public string Argument { get; set; }
    public bool RuleException { get; set; }
    public IndexFieldDataCollection Fields { get; set; }
    public RulesEntity(int order, string searchType, string argument, bool ruleException,
      IndexFieldDataCollection fields)
    {
      Order = order;
      SearchType = searchType;
      Argument = argument;
      RuleException = ruleException;
      Fields = fields;
    }
  }

  public class RulesCollection : List<RulesEntity>
  {
    public void Add(int order, string searchType, string argument, bool ruleException,
      IndexFieldDataCollection fields)
    {
      // Builds the entity and calls the inherited List Add, so items keep insertion order; nothing
      // here sorts them by Order.
      Add(new RulesEntity(order, searchType, argument, ruleException, fields));
    }
  }
}
