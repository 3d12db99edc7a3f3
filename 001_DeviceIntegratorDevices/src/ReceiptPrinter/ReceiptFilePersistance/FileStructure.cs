/*
 * Formats receipt data as fixed-width text: one member-and-cashier line followed by one line per
 * bought item. Each field is space-padded or cut to a set width so columns line up whatever the
 * value length; count, price, member number and cashier name are right-aligned, the rest
 * left-aligned. Every string passed in must be non-null, since each is read through .Length.
 */
using System.Text;

namespace DeviceIntegrator.Devices.ReceiptPrinter.ReceiptFilePersistance;

public sealed class FileStructure
{
    private readonly ClubMemberData _memberData;
    private readonly IEnumerable<BoughtItem> _items;

    public FileStructure(ClubMemberData memberData, IEnumerable<BoughtItem> items)
    {
        _memberData = memberData;
        _items = items;
    }

    public override string ToString()
    {
        var builder = new StringBuilder();
        builder.AppendLine(_memberData.ToString());
        // Items are enumerated here, so a lazily built sequence is evaluated only when the text is
        // produced, and again on every call.
        foreach (var item in _items)
        {
            builder.AppendLine(item.ToString());
        }

        return builder.ToString();
    }
}

public sealed class BoughtItem
{
    /// <summary>
    /// Item lines are 98 characters: count 9, id 10, name 50, price 9, VAT 20.
    /// </summary>
    private const int COUNT_LENGTH = 9;
    private readonly string _count;
    private const int ID_LENGTH = 10;
    private readonly string _id;
    private const int PRODUCT_NAME_LENGTH = 50;
    private readonly string _productName;
    private const int PRICE_LENGTH = 9;
    private readonly string _price;
    private const int VAT_LENGTH = 20;
    private readonly string _vat;

    public BoughtItem(string count, string id, string productName, string price, string vat)
    {
        _count = count;
        _id = id;
        _productName = productName;
        _price = price;
        _vat = vat;
    }

    public override string ToString()
    {
        // A short count is padded on the left, e.g. "2.00" gets five leading spaces; a long one
        // keeps its first 9 characters.
        var count = _count.Length < COUNT_LENGTH ? _count.PadLeft(COUNT_LENGTH) : _count.Substring(0, COUNT_LENGTH);
        var id = _id.Length < ID_LENGTH ? _id.PadRight(ID_LENGTH) : _id.Substring(0, ID_LENGTH);
        var name = _productName.Length < PRODUCT_NAME_LENGTH ? _productName.PadRight(PRODUCT_NAME_LENGTH) : _productName.Substring(0, PRODUCT_NAME_LENGTH);
        // Unlike the other fields, an over-long price keeps its last 9 characters: "1234567890.5"
        // becomes "4567890.5".
        var price = _price.Length < PRICE_LENGTH ? _price.PadLeft(PRICE_LENGTH) : _price.Substring(_price.Length - PRICE_LENGTH, PRICE_LENGTH);
        var vat = _vat.Length < VAT_LENGTH ? _vat.PadRight(VAT_LENGTH) : _vat.Substring(0, VAT_LENGTH);
        return $"{count}{id}{name}{price}{vat}";
    }
}

public sealed class ClubMemberData
{
    /// <summary>
    /// Member lines are 237 characters: member number 7, name 50, address 50, RUC 15, personal id
    /// 15, phone 30, e-mail 50, cashier 20.
    /// </summary>
    private const int MEMBER_NO_LENGTH = 7;
    private readonly string _memberNo;
    private const int FULL_NAME_LENGTH = 50;
    private readonly string _fullName;
    private const int ADDRESS_LENGTH = 50;
    private readonly string _address;
    private const int RUC_LENGTH = 15;
    private readonly string _ruc;
    private const int PERSONAL_ID_LENGTH = 15;
    private readonly string _personalId;
    private const int PHONE_LENGTH = 30;
    private readonly string _phone;
    private const int EMAIL_LENGTH = 50;
    private readonly string _email;
    private const int CASHIER_NAME_LENGHT = 20;
    private readonly string _cashierName;

    public ClubMemberData(string memberNo, string fullName, string address, string rUC, string personalId, string phone, string email, string cashierName)
    {
        _memberNo = memberNo;
        _fullName = fullName;
        _address = address;
        _ruc = rUC;
        _personalId = personalId;
        _phone = phone;
        _email = email;
        _cashierName = cashierName;
    }

    public override string ToString()
    {
        // An over-long member number keeps its last 7 characters, so "00012345" becomes "0012345";
        // a short one is right-aligned with spaces.
        var memberNo = _memberNo.Length < MEMBER_NO_LENGTH ? _memberNo.PadLeft(MEMBER_NO_LENGTH,' ') : _memberNo.Substring(_memberNo.Length - MEMBER_NO_LENGTH, MEMBER_NO_LENGTH);
        var name = _fullName.Length < FULL_NAME_LENGTH ? _fullName.PadRight(FULL_NAME_LENGTH) : _fullName.Substring(0, FULL_NAME_LENGTH);
        var address = _address.Length < ADDRESS_LENGTH ? _address.PadRight(ADDRESS_LENGTH) : _address.Substring(0, ADDRESS_LENGTH);
        var ruc = _ruc.Length < RUC_LENGTH ? _ruc.PadRight(RUC_LENGTH) : _ruc.Substring(0, RUC_LENGTH);
        var personalId = _personalId.Length < PERSONAL_ID_LENGTH ? _personalId.PadRight(PERSONAL_ID_LENGTH) : _personalId.Substring(0, PERSONAL_ID_LENGTH);
        var phone = _phone.Length < PHONE_LENGTH ? _phone.PadRight(PHONE_LENGTH) : _phone.Substring(0, PHONE_LENGTH);
        var email = _email.Length < EMAIL_LENGTH ? _email.PadRight(EMAIL_LENGTH) : _email.Substring(0, EMAIL_LENGTH);
        // The cashier name is right-aligned when short, but when too long keeps its first 20
        // characters.
        var cashier = _cashierName.Length < CASHIER_NAME_LENGHT ? _cashierName.PadLeft(CASHIER_NAME_LENGHT) : _cashierName.Substring(0, CASHIER_NAME_LENGHT);
        return $"{memberNo}{name}{address}{ruc}{personalId}{phone}{email}{cashier}";
    }
}
