namespace MiraLor.Utils;

using QuareFen.Windows;
using QuareFen.Windows.Registries;
using QuareFen.Core;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.Utils.Products;
using QuareFen.Core.Contracts;
using MiraLor.Constants;
using System.Windows;
using Microsoft.Win32;

public class QuarefenRegistries : ProductRegistries, IQuarefenRegistries
{
    /// <summary>
    /// The first name is the shared product-family registry name, the second the name of the
    /// product running now.
    /// </summary>
    public QuarefenRegistries() : base(ProductsNames.QuarefenRegistryName, new ProductIdentifier().Identify().RegistryName)
    {
    }
}
