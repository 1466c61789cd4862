/*
 * Pairs a question's numeric id with its text; the id is what UpdateQuestionAnswers and
 * LoginQuestionAnswers send, and both accessors pass values through unchecked.
 */
namespace SelfServiceModel
{
    public class Questions
    {
        #region Private Fields

        private int m_QuestionID;
        private string m_Question;

        #endregion Private Fields

        #region Public Properties
        public int QuestionID
        {
            get
            {
                return m_QuestionID;
            }

            set
            {
                m_QuestionID = value;
            }
        }
        public string Question
        {
            get
            {
                return m_Question;
            }

            set
            {
                m_Question = value;
            }
        }

        #endregion Public Properties
    }
}
