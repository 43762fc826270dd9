// Stand-in for the X.PagedList packages, which no registry here serves.
// HomeController imports these namespaces and calls none of their members, so they are declared empty.
namespace X.PagedList { }
namespace X.PagedList.Mvc { }
namespace X.PagedList.Mvc.Core { }
