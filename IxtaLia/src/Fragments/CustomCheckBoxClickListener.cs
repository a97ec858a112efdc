using Android.Text;
using Android.Widget;

namespace IxtaLia.Fragments
{
    /// <summary>
    /// The sign-in form's "show password" box: checked shows the password as typed, unchecked
    /// hides it again. The cursor stays at the end of the text.
    /// </summary>
    public class CustomCheckBoxClickListener : Java.Lang.Object, CompoundButton.IOnCheckedChangeListener
    {
        readonly EditText passwordEditText;

        public CustomCheckBoxClickListener(EditText passwordEditText)
        {
            this.passwordEditText = passwordEditText;
        }

        public void OnCheckedChanged(CompoundButton buttonView, bool isChecked)
        {
            passwordEditText.InputType = InputTypes.ClassText | (isChecked ? InputTypes.TextVariationVisiblePassword : InputTypes.TextVariationPassword);
            passwordEditText.SetSelection(passwordEditText.Text.Length);
        }
    }
}
