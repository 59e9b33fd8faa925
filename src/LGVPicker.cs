// The component of the prefab "Picker/LGVPicker" (the string picker LGCommon.StringPickerShow opens with modalShow).
public class LGVPicker : LGVSinglePicker
{
}
