using System.Windows;

// Generic control templates live in Themes/Generic.xaml of this assembly; there are no
// theme-specific dictionaries.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
