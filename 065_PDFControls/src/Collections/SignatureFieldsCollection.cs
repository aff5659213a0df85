using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using PDF;

namespace PDF.Controls.Collections;

/// <summary>
/// Represents a collection of signature fields in a PDF document.
/// </summary>
public class SignatureFieldsCollection : IReadOnlyList<SignatureFieldInfo>, INotifyCollectionChanged
{
    private Document? _document;

    private ObservableCollection<SignatureFieldInfo> _fields = new();

    /// <summary>
    /// Initializes a new instance of the <see cref="SignatureFieldsCollection"/> class.
    /// </summary>
    public SignatureFieldsCollection()
    {
        _fields.CollectionChanged += OnFieldsChanged;
    }

    ~SignatureFieldsCollection()
    {
        _fields.CollectionChanged -= OnFieldsChanged;
    }

    /// <summary>
    /// Gets or sets the PDF document.
    /// </summary>
    public Document? Document
    {
        get => _document;
        set
        {
            // Setting the same document again keeps the existing subscription and list, so the
            // handler is never attached twice.
            if (_document == value)
            {
                return;
            }

            if (_document != null)
            {
                _document.SignaturesChanged -= OnDocumentSignaturesChanged;
                // Clearing here raises a Reset so bound views drop the old document's fields
                // before the new ones arrive.
                _fields.Clear();
            }

            _document = value;
            if (_document != null)
            {
                _document.SignaturesChanged += OnDocumentSignaturesChanged;
                CollectSignatureFields(_fields);
            }
        }
    }

    private void OnDocumentSignaturesChanged(object? sender, object? e)
    {
        CollectSignatureFields(_fields);
    }

    /// <summary>
    /// Gets the <see cref="SignatureFieldInfo"/> at the specified index.
    /// </summary>
    /// <param name="index">Index.</param>
    /// <returns>Signature field info.</returns>
    public SignatureFieldInfo this[int index] => _fields[index];

    /// <summary>
    /// Gets the number of signature fields.
    /// </summary>
    public int Count => _fields.Count;

    /// <inheritdoc/>
    public event NotifyCollectionChangedEventHandler? CollectionChanged;

    /// <summary>
    /// Returns an enumerator that iterates through the collection.
    /// </summary>
    /// <returns>Enumerator.</returns>
    public IEnumerator<SignatureFieldInfo> GetEnumerator()
    {
        return _fields.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return _fields.GetEnumerator();
    }

    /// <summary>
    /// Events from the inner collection are re-raised with this object as sender, so listeners see
    /// the wrapper.
    /// </summary>
    private void OnFieldsChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        CollectionChanged?.Invoke(this, e);
    }

    /// <summary>
    /// Signed fields come first, in Document.Signatures order, numbered from 1; unsigned fields
    /// follow without a number. A field with no widget is skipped, so with three signatures where
    /// the second has no widget, the numbers are 1 and 2.
    /// </summary>
    private void CollectSignatureFields(ObservableCollection<SignatureFieldInfo> collection)
    {
        collection.Clear();

        if (Document == null)
        {
            return;
        }

        var index = 0;

        foreach (var signature in Document.Signatures)
        {
            // A signature whose form field is missing or is not a signature field is skipped and
            // takes no number.
            if (Document.Form.FindField(signature.FormFieldId) is not SignatureFormField field)
            {
                continue;
            }

            var widgetIds = field.WidgetIds;

            if (widgetIds.Count > 0)
            {
                collection.Add(new SignatureFieldInfo(Document, field, widgetIds[0], ++index));
            }
        }

        foreach (var field in Document.Form.GetSignatureFields())
        {
            // Signed fields were already added by the first loop; skipping them here keeps each
            // field in the list once.
            if (field.Signature != null)
            {
                continue;
            }

            var widgetIds = field.WidgetIds;

            if (widgetIds.Count > 0)
            {
                collection.Add(new SignatureFieldInfo(Document, field, widgetIds[0]));
            }
        }
    }

    /// <summary>
    /// Forces update of the signatures.
    /// </summary>
    public void UpdateSignatures()
    {
        for (var i = 0; i < _fields.Count; i++)
        {
            var field = _fields[i];

            if (field.Field.Signature != null)
            {
                // Replacing the item with null and then with itself raises two Replace
                // notifications, so bound views re-read a signed field whose signature state
                // changed without the list changing.
                _fields[i] = null!;

                _fields[i] = field;
            }
        }
    }
}
