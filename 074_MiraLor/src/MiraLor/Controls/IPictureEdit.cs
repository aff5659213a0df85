/*
 * Picture editing extends sheet-based shape editing with one picture-change operation.
 */
namespace MiraLor.Controls;

public interface IPictureEdit : IShapeSheetEdit
{
    void ChangePicture();
}
