// Stand-in for android.speech.RecognizerIntent: the intent that asks another app of the phone for
// speech recognition, and its extras. The stand-in phone has no such app (PackageManager finds none).
namespace Android.Speech
{
    public static class RecognizerIntent
    {
        public const string ActionRecognizeSpeech = "android.speech.action.RECOGNIZE_SPEECH";
        public const string ExtraLanguageModel = "android.speech.extra.LANGUAGE_MODEL";
        public const string ExtraPrompt = "android.speech.extra.PROMPT";
        public const string ExtraResults = "android.speech.extra.RESULTS";
        public const string LanguageModelFreeForm = "free_form";
    }
}
