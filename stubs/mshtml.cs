// Stand-in for the Microsoft.mshtml interop assembly, which no package registry here serves.
// FTBrowser only names the namespace and uses none of its members, so it stays empty.
namespace mshtml { }
