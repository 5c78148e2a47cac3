SELECT exec_code, exec_name, sort_no FROM exec_status ORDER BY sort_no
